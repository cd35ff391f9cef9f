// Stand-in for QS.ViewModels.Control.EEVM: the entity entry (pick an entity from its journal into a property) and its builder.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Windows.Input;
using Autofac;
using QS.Commands;
using QS.DomainModel.Entity;
using QS.DomainModel.UoW;
using QS.Journal;
using QS.Navigation;
using QS.Project.Domain;
using QS.Project.Journal;
using QS.ViewModels.Dialog;

namespace QS.ViewModels.Control.EEVM
{
	/// <summary>One autocomplete suggestion: pass it back to <see cref="IEntityEntryViewModel.Select"/>.</summary>
	public class EntityEntryItem
	{
		public EntityEntryItem(int id, string title) { Id = id; Title = title; }
		public int Id { get; }
		public string Title { get; }
		public override string ToString() => Title;
	}

	/// <summary>What an entity entry view binds without knowing the entity type.</summary>
	public interface IEntityEntryViewModel : INotifyPropertyChanged
	{
		object Entity { get; }
		/// <summary>Title of the current entity, null when none.</summary>
		string EntityTitle { get; }
		/// <summary>false locks the entry: Choose, Clear and autocomplete selection are disabled.</summary>
		bool IsEditable { get; set; }
		/// <summary>Opens the entity's journal to pick one.</summary>
		ICommand ChooseCommand { get; }
		ICommand ClearCommand { get; }
		/// <summary>Opens the current entity's dialog.</summary>
		ICommand OpenCommand { get; }
		/// <summary>Up to 20 entities the journal's search finds for text. Thread-safe (own scope and unit of work): may run off the UI thread.</summary>
		IList<EntityEntryItem> Autocomplete(string text);
		/// <summary>Sets the suggestion's entity (UI thread).</summary>
		void Select(EntityEntryItem item);
	}

	public class CommonEEVMBuilderFactory<TBindedEntity>
	{
		public CommonEEVMBuilderFactory(IDialogViewModel dialogViewModel, TBindedEntity source, IUnitOfWork unitOfWork, INavigationManager navigation, ILifetimeScope autofacScope = null)
		{
			DialogViewModel = dialogViewModel;
			Source = source;
			UnitOfWork = unitOfWork;
			NavigationManager = navigation;
			AutofacScope = autofacScope;
		}

		public IDialogViewModel DialogViewModel { get; }
		public TBindedEntity Source { get; }
		public IUnitOfWork UnitOfWork { get; }
		public INavigationManager NavigationManager { get; }
		public ILifetimeScope AutofacScope { get; set; }

		public CommonEEVMBuilder<TEntity> ForProperty<TEntity>(Expression<Func<TBindedEntity, TEntity>> property) where TEntity : class
		{
			var body = property.Body is UnaryExpression unary ? unary.Operand : property.Body;
			return new CommonEEVMBuilder<TEntity>(Source, (PropertyInfo)((MemberExpression)body).Member, DialogViewModel, UnitOfWork, NavigationManager, AutofacScope);
		}
	}

	public class CommonEEVMBuilder<TEntity> where TEntity : class
	{
		static readonly ConcurrentDictionary<Type, Type[]> candidates = new ConcurrentDictionary<Type, Type[]>();
		readonly object source;
		readonly PropertyInfo property;
		readonly IDialogViewModel dialog;
		readonly IUnitOfWork uow;
		readonly INavigationManager navigation;
		readonly ILifetimeScope scope;
		Type journalType, dialogType;

		internal CommonEEVMBuilder(object source, PropertyInfo property, IDialogViewModel dialog, IUnitOfWork uow, INavigationManager navigation, ILifetimeScope scope)
		{
			this.source = source;
			this.property = property;
			this.dialog = dialog;
			this.uow = uow;
			this.navigation = navigation;
			this.scope = scope;
		}

		/// <summary>The journal (EntityJournalViewModelBase&lt;TEntity,,&gt;) and dialog (EntityDialogViewModelBase&lt;TEntity&gt;)
		/// registered in AutofacScope, looked for in the loaded assemblies that reference this one.</summary>
		public CommonEEVMBuilder<TEntity> MakeByType()
		{
			var types = candidates.GetOrAdd(typeof(TEntity), t => AppDomain.CurrentDomain.GetAssemblies()
				.Where(a => !a.IsDynamic && (a == typeof(IJournalViewModel).Assembly || a.GetReferencedAssemblies().Any(n => n.Name == typeof(IJournalViewModel).Assembly.GetName().Name)))
				.SelectMany(a => { try { return a.GetTypes(); } catch(ReflectionTypeLoadException e) { return e.Types.Where(x => x != null).ToArray(); } })
				.Where(x => x.IsClass && !x.IsAbstract && (Derives(x, typeof(EntityJournalViewModelBase<,,>)) || Derives(x, typeof(EntityDialogViewModelBase<>))))
				.ToArray());
			var registered = types.Where(x => scope != null && scope.IsRegistered(x)).ToArray();
			journalType = registered.FirstOrDefault(x => Derives(x, typeof(EntityJournalViewModelBase<,,>)));
			dialogType = registered.FirstOrDefault(x => Derives(x, typeof(EntityDialogViewModelBase<>)));
			return this;
		}

		static bool Derives(Type type, Type genericBase)
		{
			for(var b = type.BaseType; b != null; b = b.BaseType)
				if(b.IsGenericType && b.GetGenericTypeDefinition() == genericBase && b.GetGenericArguments()[0] == typeof(TEntity))
					return true;
			return false;
		}

		public CommonEEVMBuilder<TEntity> UseViewModelJournalAndAutocompleter<TJournalViewModel>() where TJournalViewModel : IJournalViewModel
		{
			journalType = typeof(TJournalViewModel);
			return this;
		}

		public CommonEEVMBuilder<TEntity> UseViewModelDialog<TDialogViewModel>() where TDialogViewModel : IDialogViewModel
		{
			dialogType = typeof(TDialogViewModel);
			return this;
		}

		public EntityEntryViewModel<TEntity> Finish()
			=> new EntityEntryViewModel<TEntity>(source, property, dialog, uow, navigation, scope, journalType, dialogType);
	}

	/// <summary>
	/// Shows and edits an entity property of a source object: choose (the journal in single selection; the pick is loaded in
	/// the owner's unit of work and set on the property), clear, open the entity's dialog, autocomplete.
	/// Raises PropertyChanged (Entity, EntityTitle) when the source's property changes.
	/// </summary>
	public class EntityEntryViewModel<TEntity> : PropertyChangedBase, IEntityEntryViewModel where TEntity : class
	{
		readonly object source;
		readonly PropertyInfo property;
		readonly IDialogViewModel dialog;
		readonly IUnitOfWork uow;
		readonly INavigationManager navigation;
		readonly ILifetimeScope autofacScope;
		readonly Type journalType, dialogType;

		public EntityEntryViewModel(object source, PropertyInfo property, IDialogViewModel dialog, IUnitOfWork uow, INavigationManager navigation,
			ILifetimeScope autofacScope, Type journalType, Type dialogType)
		{
			this.source = source;
			this.property = property;
			this.dialog = dialog;
			this.uow = uow;
			this.navigation = navigation;
			this.autofacScope = autofacScope;
			this.journalType = journalType;
			this.dialogType = dialogType;
			ChooseCommand = new DelegateCommand(Choose, () => IsEditable && journalType != null);
			ClearCommand = new DelegateCommand(() => Entity = null, () => IsEditable && Entity != null);
			OpenCommand = new DelegateCommand(Open, () => Entity != null && dialogType != null);
			if(source is INotifyPropertyChanged notifying)
				notifying.PropertyChanged += (s, e) => {
					if(e.PropertyName == property.Name)
						OnEntityChanged();
				};
		}

		public TEntity Entity {
			get => (TEntity)property.GetValue(source);
			set {
				property.SetValue(source, value);
				if(!(source is INotifyPropertyChanged))
					OnEntityChanged();
			}
		}
		object IEntityEntryViewModel.Entity => Entity;

		public string EntityTitle => ViewModelBase.TitleOf(Entity);

		bool isEditable = true;
		public bool IsEditable {
			get => isEditable;
			set {
				if(SetField(ref isEditable, value)) {
					ChooseCommand.RaiseCanExecuteChanged();
					ClearCommand.RaiseCanExecuteChanged();
				}
			}
		}

		public DelegateCommand ChooseCommand { get; }
		public DelegateCommand ClearCommand { get; }
		public DelegateCommand OpenCommand { get; }
		ICommand IEntityEntryViewModel.ChooseCommand => ChooseCommand;
		ICommand IEntityEntryViewModel.ClearCommand => ClearCommand;
		ICommand IEntityEntryViewModel.OpenCommand => OpenCommand;

		void OnEntityChanged()
		{
			OnPropertyChanged(nameof(Entity));
			OnPropertyChanged(nameof(EntityTitle));
			ClearCommand.RaiseCanExecuteChanged();
			OpenCommand.RaiseCanExecuteChanged();
		}

		void Choose()
		{
			var journal = (IJournalViewModel)OpenPage(journalType, null).ViewModel;
			journal.SelectionMode = JournalSelectionMode.Single;
			journal.OnSelectResult += (s, e) => Entity = uow.GetById<TEntity>(e.SelectedObjects[0].GetId());
		}

		void Open()
		{
			var entity = Entity;
			OpenPage(dialogType, EntityUoWBuilder.ForOpen(entity.GetId())).PageClosed += (s, e) => {
				if(e.CloseSource == CloseSource.Save) {
					uow.Session.Refresh(entity);
					OnPropertyChanged(nameof(EntityTitle));
				}
			};
		}

		IPage OpenPage(Type viewModelType, IEntityUoWBuilder builder)
		{
			var method = typeof(INavigationManager).GetMethods().First(m => m.Name == nameof(INavigationManager.OpenViewModel) && m.GetGenericArguments().Length == (builder == null ? 1 : 2));
			method = builder == null ? method.MakeGenericMethod(viewModelType) : method.MakeGenericMethod(viewModelType, typeof(IEntityUoWBuilder));
			try {
				return (IPage)method.Invoke(navigation, builder == null ? new object[] { dialog } : new object[] { dialog, builder });
			}
			catch(TargetInvocationException e) {
				ExceptionDispatchInfo.Capture(e.InnerException).Throw();
				throw;
			}
		}

		public IList<EntityEntryItem> Autocomplete(string text)
		{
			if(journalType == null || autofacScope == null || string.IsNullOrWhiteSpace(text))
				return new List<EntityEntryItem>();
			using(var scope = autofacScope.BeginLifetimeScope()) {
				var journal = (IJournalViewModel)scope.Resolve(journalType);
				journal.Search.SearchText = text;
				var ids = journal.LoadNodes(20).Cast<object>().Select(DomainHelper.GetId).ToArray();
				using(var ownUoW = scope.Resolve<IUnitOfWorkFactory>().Create())
					return ownUoW.GetById<TEntity>(ids).Select(x => new EntityEntryItem(x.GetId(), ViewModelBase.TitleOf(x))).ToList();
			}
		}

		public void Select(EntityEntryItem item)
		{
			if(IsEditable && item != null)
				Entity = uow.GetById<TEntity>(item.Id);
		}
	}
}
