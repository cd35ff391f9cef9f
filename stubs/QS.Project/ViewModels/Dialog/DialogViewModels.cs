// Stand-in for QS.ViewModels.Dialog: bases of page/window view models and of entity edit dialogs.
using System;
using System.ComponentModel;
using QS.Commands;
using QS.Dialog;
using QS.DomainModel.Entity;
using QS.DomainModel.UoW;
using QS.Navigation;
using QS.Project.Domain;
using QS.Validation;

namespace QS.ViewModels.Dialog
{
	/// <summary>A view model shown as a page or window: Title, and Close() through <see cref="IDialogViewModel.CloseRequested"/>.</summary>
	public abstract class DialogViewModelBase : ViewModelBase, IDialogViewModel
	{
		protected DialogViewModelBase(INavigationManager navigation) { NavigationManager = navigation; }

		public INavigationManager NavigationManager { get; }

		string title;
		public virtual string Title {
			get => title;
			set => SetField(ref title, value);
		}

		public event EventHandler<PageClosedEventArgs> CloseRequested;

		public virtual bool CanClose(CloseSource source) => true;

		/// <summary>Asks the host to close this page; with askSave, only if CanClose(source) agrees.</summary>
		public void Close(bool askSave, CloseSource source)
		{
			if(askSave && !CanClose(source))
				return;
			CloseRequested?.Invoke(this, new PageClosedEventArgs(source));
		}
	}

	/// <summary>A view model shown in its own window by the host (modal when IsModal).</summary>
	public abstract class WindowDialogViewModelBase : DialogViewModelBase
	{
		protected WindowDialogViewModelBase(INavigationManager navigation) : base(navigation) { }

		bool isModal;
		public virtual bool IsModal {
			get => isModal;
			set => SetField(ref isModal, value);
		}
	}

	/// <summary>
	/// Edit dialog of one entity in its own unit of work (the page scope's IUnitOfWork): a new TEntity, or the stored one
	/// loaded by id. Any PropertyChanged of Entity marks it changed until the next save.
	/// </summary>
	public abstract class EntityDialogViewModelBase<TEntity> : DialogViewModelBase where TEntity : class, new()
	{
		readonly IValidator validator;

		protected EntityDialogViewModelBase(IEntityUoWBuilder uowBuilder, IUnitOfWork unitOfWork, INavigationManager navigation, IValidator validator = null)
			: base(navigation)
		{
			UoW = unitOfWork ?? throw new ArgumentNullException(nameof(unitOfWork));
			this.validator = validator;
			var appellative = AppellativeOf(typeof(TEntity));
			if(uowBuilder.IsNewEntity) {
				Entity = new TEntity();
				var gender = appellative?.Gender;
				Title = (gender == GrammaticalGender.Feminine ? "Новая " : gender == GrammaticalGender.Neuter ? "Новое " : "Новый ") + (appellative?.Nominative ?? typeof(TEntity).Name);
			} else {
				Entity = UoW.GetById<TEntity>(uowBuilder.EntityOpenId)
					?? throw new InvalidOperationException($"{appellative?.Nominative ?? typeof(TEntity).Name} с кодом {uowBuilder.EntityOpenId} не найден(а).");
				Title = TitleOf(Entity);
			}
			if(Entity is INotifyPropertyChanged notifying)
				notifying.PropertyChanged += (s, e) => HasChanges = true;
			SaveCommand = new DelegateCommand(() => {
				if(Save())
					Close(false, CloseSource.Save);
			});
			CancelCommand = new DelegateCommand(() => Close(true, CloseSource.Cancel));
		}

		public TEntity Entity { get; }
		public IUnitOfWork UoW { get; }

		/// <summary>Set by the navigation manager after resolving; shows validation errors and the unsaved-changes question.
		/// When null, errors are not shown (the save is still refused) and closing does not ask.</summary>
		public IInteractiveService InteractiveService { get; set; }

		/// <summary>Entity changed since it was loaded or last saved.</summary>
		public bool HasChanges { get; protected set; }

		public DelegateCommand SaveCommand { get; }
		/// <summary>Closes with CloseSource.Cancel, asking first when there are unsaved changes.</summary>
		public DelegateCommand CancelCommand { get; }

		/// <summary>Validates Entity (refused with a message when invalid), saves and commits it.</summary>
		public virtual bool Save()
		{
			if(validator != null && !validator.Validate(Entity, out var messages)) {
				InteractiveService?.ShowMessage(ImportanceLevel.Warning, string.Join(Environment.NewLine, messages), "Проверьте данные");
				return false;
			}
			UoW.Save(Entity);
			UoW.Commit();
			HasChanges = false;
			return true;
		}

		public override bool CanClose(CloseSource source)
		{
			if(source == CloseSource.Save || !HasChanges || InteractiveService == null)
				return true;
			return InteractiveService.Question($"Изменения в «{Title}» не сохранены. Закрыть без сохранения?");
		}
	}
}
