/*
 * Edits a cloud user's account, client, password hash and list of database accesses. Adding
 * accesses first requires a saved user, then opens a database journal filtered by the user's
 * account, and each newly picked database becomes an access. An existing stored row is reused when
 * there is one. Save shows progress over one step plus one per access. After a successful base
 * save, it connects to each access's database and copies that access's admin flag onto the user
 * row with the same login. A failure there is logged, not raised.
 */
using System;
using System.Linq;
using Autofac;
using NLog;
using BRAVEBEX.Cloud;
using QS.Commands;
using QS.DomainModel.Entity;
using QS.DomainModel.UoW;
using QS.Project.Domain;
using QS.ViewModels.Control.EEVM;
using QS.ViewModels.Dialog;
using QS.Dialog;
using Dapper;
using Insider.Journal.ViewModels.Cloud;
using BRAVEBEX.Inside.Domain.Cloud;
using BRAVEBEX.Inside.Domain.CRM;
using QS.Navigation;
using MySqlConnector;
using QS.DomainModel.NotifyChange;
using QS.Validation;
using QS.ViewModels.Control;

namespace Insider.ViewModels.Cloud
{
    public class CloudUserViewModel : EntityDialogViewModelBase<CloudUser>
    {
	    private readonly IInteractiveService interactiveService;
		private readonly INavigationManager navigationManager;
        private readonly ModalProgressCreator progressCreator;

        public CloudUserViewModel(IEntityUoWBuilder uowBuilder, IUnitOfWork unitOfWork, INavigationManager navigation,
		                          ILifetimeScope autofacScope, IInteractiveService interactiveService,
		                          INavigationManager navigationManager,
                                  ModalProgressCreator progressCreator,
			IValidator validator = null) : base(uowBuilder, unitOfWork, navigation, validator) 
        {
            this.progressCreator = progressCreator ?? throw new ArgumentNullException(nameof(progressCreator));
	        var builder = new CommonEEVMBuilderFactory<CloudUser>(this, Entity, UoW, navigation) { AutofacScope = autofacScope };
			AccountEntryViewModel = builder.ForProperty(x => x.Account).MakeByType().Finish();
			ClientEntryViewModel = builder.ForProperty(x => x.Client).MakeByType().Finish();
	        this.interactiveService = interactiveService;
	        this.navigationManager = navigationManager;

			// CanChangeAccount is computed, not stored, so without this handler the view would not
			// learn that adding or removing an access locks or unlocks the account field.
			Entity.Accesses.CollectionChanged += (sender, args) => OnPropertyChanged(nameof(CanChangeAccount));

			AddAccessCommand = new DelegateCommand(AddAccess);			
			DeleteAccessCommand = new DelegateCommand(() => DeleteAccess(SelectedAccess), () => SelectedAccess != null);
			// Re-evaluates whether the delete command is enabled each time SelectedAccess changes.
			DeleteAccessCommand.CanExecuteChangedWith(this, x => x.SelectedAccess);
			SetPasswordCommand = new DelegateCommand(SetPassword, () => !string.IsNullOrWhiteSpace(Password));
			SetPasswordCommand.CanExecuteChangedWith(this, x => x.Password);
		}

		public EntityEntryViewModel<Account> AccountEntryViewModel { get; }

		public EntityEntryViewModel<Client> ClientEntryViewModel { get; }

		string password;

		public virtual string Password {
			get => password;
			set => SetField(ref password, value);
		}

		public bool CanChangeAccount => Entity.Accesses.Count == 0;

		BaseAccess selectedAccess;
		public virtual BaseAccess SelectedAccess {
			get => selectedAccess;
			set => SetField(ref selectedAccess, value);
		}

		public DelegateCommand AddAccessCommand { get; }
		public DelegateCommand DeleteAccessCommand { get; }
		public DelegateCommand SetPasswordCommand { get; }

		public void SetPassword()
		{
			Entity.PasswordHash = Cryptography.ComputeHash(Password);
			// Only the hash is kept on the entity; clearing the field also disables
			// SetPasswordCommand again, since its condition requires a non-blank Password.
			Password = string.Empty;
		}

		public void AddAccess()
        {
            // A new user has Id 0, and the selection handler looks up stored accesses by
            // Entity.Id, so the user is saved first; declining or a failed save stops here.
            if(Entity.Id == 0) {
                if (interactiveService.Question("Перед добавление доступа к базам данных пользователь будет сохранён, продолжить ?")) {
                    if (!Save()) {
                        return;
                    }
                } else {
                    return;
                }
            }
			var journalPage = navigationManager.OpenViewModel<DatabaseJournalViewModel>(this);
			journalPage.ViewModel.Filter.Account = Entity.Account;
            journalPage.ViewModel.SelectionMode = QS.Project.Journal.JournalSelectionMode.Multiple;
            journalPage.ViewModel.OnSelectResult += ViewModel_OnSelectResult;
        }

        void ViewModel_OnSelectResult(object sender, QS.Project.Journal.JournalSelectedEventArgs journalSelectedEventArgs)
        {
			foreach (int databaseId in DomainHelper.GetIds(journalSelectedEventArgs.SelectedObjects)) {
				// Databases already in the list are skipped: picking databases 3 and 5 while 3 is
				// present adds only 5.
				if (Entity.Accesses.All(x => !DomainHelper.EqualDomainObjects(x.Database.Id, databaseId)))
                {
                    // Reuses a stored access for this database and user if one exists, such as one
                    // removed earlier in this dialog and not yet saved; otherwise builds a new
                    // one.
                    var access = UoW.Session.QueryOver<BaseAccess>().Where(x => x.Database.Id == databaseId).And(x => x.User.Id == Entity.Id).List()
                                    .FirstOrDefault() ?? new BaseAccess {
                        Database = UoW.GetById<Database>(databaseId),
                        User = Entity
                    };
                    Entity.Accesses.Add(access);
                }
            }
        }

		public void DeleteAccess(BaseAccess access)
		{
			// Stored accesses are deleted with the user's save; new ones are just not stored.
			Entity.Accesses.Remove(access);
		}

		public override bool Save()
		{
			// One step for the base save plus one per access: two accesses give three steps.
			progressCreator.Start(Entity.Accesses.Count + 1, text: "Сохранение");
			var result = base.Save();
			// A refused save changes no database either.
			if (result)
				foreach (var access in Entity.Accesses) {
					progressCreator.Add(text: $"Синхронизация прав в базе {access.Database.RealName}");
					TrySyncAdmins(access);
				}
			progressCreator.Close();

			return result;
		}

		void TrySyncAdmins(BaseAccess access)
		{
			try {
				using (var connection = new MySqlConnection(access.Database.ServiceConnectionStringBuilder.ConnectionString)) {
					// Logins are compared case-insensitively by lowering both sides.
					var sql = "SELECT id AS Id, name as Name, admin as IsAdmin, deactivated as Deactivated FROM users WHERE LOWER(login) = LOWER(@login);";
					var user = connection.QuerySingleOrDefault<UserBase>(sql, new { login = Entity.Login});
					// Writes only when the login exists in that database and its admin flag
					// differs; a missing login leaves the database untouched.
					if(user != null && user.IsAdmin != access.IsAdmin) {
						sql = "UPDATE `users` SET `admin` = @IsAdmin WHERE id = @Id;";
						connection.Execute(sql, new { user.Id, access.IsAdmin });
					}
				}
			} catch(Exception ex){
				// Catching here lets one unreachable database be logged without stopping the
				// others or changing Save's result.
				logger.Error(ex, $"Не удалось обновить права внутри базы {access.Database.RealName}.");
			}
		}

		static Logger logger = LogManager.GetCurrentClassLogger();
    }
}
