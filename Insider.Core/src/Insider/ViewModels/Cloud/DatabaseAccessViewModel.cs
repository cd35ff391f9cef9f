using System;
using System.Linq;
using QS.ViewModels;
using QS.Extensions.Observable.Collections.List;
using QS.Commands;
using Insider.Journal.ViewModels.Cloud;
using QS.Navigation;
using QS.DomainModel.Entity;
using BRAVEBEX.Inside.Domain.Cloud;
using QS.Project.Journal;


namespace Insider.ViewModels.Cloud
{
    /// <summary>
    /// View Model для списка доступов пользователей к базе данных
    /// </summary>
    public class DatabaseAccessViewModel : ViewModelBase
    {
        #region Поля

        /// <summary>
        /// The access list is the Database entity's own collection, so edits here change the entity
        /// of the parent dialog and are saved with its unit of work.
        /// </summary>
        readonly DatabaseViewModel databaseViewModel;
        readonly INavigationManager navigation;
        BaseAccess selectedAccess;

        #endregion

        #region Конструкторы

        /// <summary>
        /// Конструктор VM
        /// </summary>
        /// <param name="databaseViewModel">VM представление окна базы данных</param>
        public DatabaseAccessViewModel(DatabaseViewModel databaseViewModel, INavigationManager navigation)
        {
            this.databaseViewModel = databaseViewModel ?? throw new ArgumentNullException(nameof(databaseViewModel));
            this.navigation = navigation ?? throw new ArgumentNullException(nameof(navigation));

            AddUserCommand = new DelegateCommand(AddUser);

			// Enabled only while an access is selected. Setting SelectedAccess also announces
			// SensitiveRemoveUser, which refreshes this.
			RemoveUserCommand = new DelegateCommand(RemoveUser, () => SensitiveRemoveUser);
			RemoveUserCommand.CanExecuteChangedWith(this, x => x.SensitiveRemoveUser);
		}

		#endregion
		#region Свойства

		/// <summary>
		/// Команда для добавления пользователя
		/// </summary>
		public DelegateCommand AddUserCommand { get; }

		/// <summary>
		/// Команда для удаления пользователя
		/// </summary>
		public DelegateCommand RemoveUserCommand { get; }

        /// <summary>
        /// Список доступов пользователей
        /// </summary>
        public IObservableList<BaseAccess> AccessList => databaseViewModel.Entity.Accesses;

        /// <summary>
        /// Объект передаваемый в VM Окна базы
        /// </summary>
        public Database Entity => databaseViewModel.Entity;

        /// <summary>
        /// Признак чувствительности кнопки отвязки пользователя
        /// </summary>
        public bool SensitiveRemoveUser => (SelectedAccess != null);

        /// <summary>
        /// Выбранный элемент в списке доступов
        /// </summary>
        [PropertyChangedAlso(nameof(SensitiveRemoveUser))]
        public virtual BaseAccess SelectedAccess {
            get => selectedAccess;
            set => SetField(ref selectedAccess, value);
        }

        #endregion

        #region Методы

        /// <summary>
        /// Команда добавления пользователя доступа
        /// </summary>
        public void AddUser()
        {
            var journalPage = navigation.OpenViewModel<CloudUserJournalViewModel>(databaseViewModel);
            journalPage.ViewModel.SelectionMode = JournalSelectionMode.Multiple;
            journalPage.ViewModel.OnSelectResult += ViewModel_OnSelectResult;
			// Offers only users of the database's account.
			journalPage.ViewModel.Filter.Account = Entity.Account;
		}

        void ViewModel_OnSelectResult(object sender, JournalSelectedEventArgs e)
        {
            // Users are loaded through the parent dialog's unit of work, so new accesses refer to
            // entities of the same session.
            foreach (CloudUser user in databaseViewModel.UoW.GetById<CloudUser>(DomainHelper.GetIds(e.SelectedObjects)))
            {
                // A user who already has access here is skipped, so repeated picks add no
                // duplicates.
                if (!AccessList.Any(x => DomainHelper.IsSame(x.User, user)))
                {
                    // New accesses start without administrator rights.
                    AccessList.Add(new BaseAccess() { Database = Entity, IsAdmin = false, User = user });
                }
            }
        }

        /// <summary>
        /// Команда отвязки пользователя от списка доступов
        /// </summary>
        public void RemoveUser()
        {
            AccessList.Remove(SelectedAccess);
        }

        #endregion
    }
}
