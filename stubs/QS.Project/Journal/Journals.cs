// Stand-in for QS.Journal: journal view models (rows, search, filter, actions, selection) and their bases.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using NHibernate;
using NHibernate.Criterion;
using QS.DomainModel.Entity;
using QS.DomainModel.NotifyChange;
using QS.DomainModel.UoW;
using QS.Journal.Actions;
using QS.Journal.Search;
using QS.Navigation;
using QS.Permissions;
using QS.Project.Domain;
using QS.Project.Journal;
using QS.Project.Journal.DataLoader;
using QS.Project.Services;
using QS.ViewModels.Dialog;

namespace QS.Journal
{
	/// <summary>
	/// What a journal view needs without knowing the node type. The grid view (…JournalGridView) binds the concrete
	/// journal's Items itself; the host view sets SelectedItems on every selection change, calls RowActivated on a double
	/// click, builds its context menu from PopupActionsList and follows ButtonActionsViewModel's PropertyChanged
	/// (it is replaced when a journal rebuilds its actions).
	/// </summary>
	public interface IJournalViewModel : IDialogViewModel
	{
		SearchViewModel Search { get; }
		IJournalFilterViewModel JournalFilter { get; }
		IButtonJournalActionsViewModel ButtonActionsViewModel { get; }
		IList<JournalAction> PopupActionsList { get; }
		object[] SelectedItems { get; set; }
		/// <summary>Set by an opener to pick rows: adds a "Выбрать" action; choosing raises OnSelectResult and closes the journal.</summary>
		JournalSelectionMode SelectionMode { get; set; }
		/// <summary>Single or Multiple row selection of the grid.</summary>
		JournalSelectionMode TableSelectionMode { get; }
		event EventHandler<JournalSelectedEventArgs> OnSelectResult;
		/// <summary>A double click on a row (node).</summary>
		void RowActivated(object node);
		/// <summary>Runs the journal's query now on the calling thread (at most limit rows, 0: all) without touching Items.</summary>
		IList LoadNodes(int limit);
	}

	/// <summary>Threading hook of all journals.</summary>
	public static class JournalViewModelBase
	{
		/// <summary>Runs an action on the UI thread. Journals load rows off the UI thread and apply them to Items through
		/// this; the Avalonia side sets it to Dispatcher.UIThread.Post. Default: runs inline.</summary>
		public static Action<Action> UiInvoke { get; set; } = action => action();
	}

	/// <summary>
	/// A journal: rows of DataLoader in Items. The first load starts when Items is first read (or on Refresh); after that a
	/// change of the filter or of the search text reloads. Loads run off the UI thread, one after another; LoadingTask
	/// completes when the latest load has been applied (await it, don't block on it).
	/// </summary>
	public abstract class JournalViewModelBase<TNode> : DialogViewModelBase, IJournalViewModel, IDisposable
	{
		ObservableCollection<TNode> items = new ObservableCollection<TNode>();
		bool loadRequested, disposed;
		CancellationTokenSource loadCancel;
		IJournalFilterViewModel journalFilter;
		object[] selectedItems = new object[0];
		JournalSelectionMode selectionMode, tableSelectionMode;

		protected JournalViewModelBase(INavigationManager navigation) : base(navigation)
		{
			Search.PropertyChanged += (s, e) => {
				if(e.PropertyName == nameof(SearchViewModel.SearchText))
					ReloadIfLoaded();
			};
			CreateButtonActionsViewModel();
		}

		public SearchViewModel Search { get; } = new SearchViewModel();
		public IDataLoader<TNode> DataLoader { get; set; }
		public Task LoadingTask { get; private set; } = Task.CompletedTask;

		public ObservableCollection<TNode> Items {
			get {
				if(!loadRequested)
					Refresh();
				return items;
			}
		}

		public IJournalFilterViewModel JournalFilter {
			get => journalFilter;
			set {
				if(journalFilter != null)
					journalFilter.PropertyChanged -= Filter_PropertyChanged;
				journalFilter = value;
				if(journalFilter != null)
					journalFilter.PropertyChanged += Filter_PropertyChanged;
				OnPropertyChanged();
			}
		}

		void Filter_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e) => ReloadIfLoaded();

		protected void ReloadIfLoaded()
		{
			if(loadRequested && !disposed)
				Refresh();
		}

		#region Actions and selection
		ButtonJournalActionsViewModel<TNode> buttonActionsViewModel;
		public ButtonJournalActionsViewModel<TNode> ButtonActionsViewModel {
			get => buttonActionsViewModel;
			private set => SetField(ref buttonActionsViewModel, value);
		}
		IButtonJournalActionsViewModel IJournalViewModel.ButtonActionsViewModel => ButtonActionsViewModel;

		public IList<JournalAction> PopupActionsList { get; } = new List<JournalAction>();

		/// <summary>A new, empty button bar (with "Выбрать" in selection mode).</summary>
		protected void CreateButtonActionsViewModel()
		{
			ButtonActionsViewModel = new ButtonJournalActionsViewModel<TNode>();
			AddSelectAction();
		}

		protected void AddSelectAction()
		{
			if(SelectionMode != JournalSelectionMode.None && !ButtonActionsViewModel.Actions.Any(a => a is SelectAction))
				ButtonActionsViewModel.Actions.Insert(0, new SelectAction(this));
		}

		class SelectAction : JournalAction
		{
			public SelectAction(JournalViewModelBase<TNode> journal) : base("Выбрать", s => s.Length > 0, null, journal.Select) { }
		}

		protected void AddRefreshButton() => ButtonActionsViewModel.AddAction("Обновить", s => Refresh(), s => true);

		public object[] SelectedItems {
			get => selectedItems;
			set {
				selectedItems = value ?? new object[0];
				ButtonActionsViewModel?.SelectionChanged(selectedItems);
				foreach(var action in PopupActionsList)
					action.SelectionChanged(selectedItems);
				OnPropertyChanged();
			}
		}

		public JournalSelectionMode SelectionMode {
			get => selectionMode;
			set {
				if(SetField(ref selectionMode, value)) {
					AddSelectAction();
					OnPropertyChanged(nameof(TableSelectionMode));
				}
			}
		}

		public JournalSelectionMode TableSelectionMode {
			get => SelectionMode == JournalSelectionMode.Multiple ? JournalSelectionMode.Multiple : tableSelectionMode;
			set => SetField(ref tableSelectionMode, value);
		}

		public event EventHandler<JournalSelectedEventArgs> OnSelectResult;

		void Select(object[] nodes)
		{
			if(nodes.Length == 0)
				return;
			OnSelectResult?.Invoke(this, new JournalSelectedEventArgs(nodes));
			Close(false, CloseSource.Self);
		}

		/// <summary>In selection mode chooses the row (with the rest of the selection); otherwise RowOpen.</summary>
		public void RowActivated(object node)
		{
			if(SelectionMode != JournalSelectionMode.None)
				Select(SelectionMode == JournalSelectionMode.Multiple && SelectedItems.Contains(node) ? SelectedItems : new[] { node });
			else if(node is TNode typed)
				RowOpen(typed);
		}

		protected virtual void RowOpen(TNode node) { }
		#endregion

		#region Loading
		/// <summary>Reloads Items (updateStatusBar is kept for callers; the stand-in has no journal status bar).</summary>
		public void Refresh(bool updateStatusBar = false)
		{
			var loader = DataLoader;
			if(loader == null || disposed)
				return;
			loadRequested = true;
			loadCancel?.Cancel();
			var cancel = loadCancel = new CancellationTokenSource();
			var previous = LoadingTask;
			LoadingTask = Task.Run(async () => {
				await previous.ContinueWith(t => { });
				if(cancel.IsCancellationRequested)
					return;
				var first = true;
				try {
					loader.Load(cancel.Token, 0, page => {
						var replace = first;
						first = false;
						JournalViewModelBase.UiInvoke(() => ApplyPage(loader, page, replace, cancel.Token));
					});
					if(first)
						JournalViewModelBase.UiInvoke(() => ApplyPage(loader, new TNode[0], true, cancel.Token));
				}
				catch(Exception e) {
					if(!cancel.IsCancellationRequested)
						JournalViewModelBase.UiInvoke(() => throw new InvalidOperationException($"Не удалось загрузить журнал «{Title}».", e));
					return;
				}
				var applied = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
				JournalViewModelBase.UiInvoke(() => applied.SetResult());
				await applied.Task;
			});
		}

		void ApplyPage(IDataLoader loader, IList<TNode> page, bool replace, CancellationToken token)
		{
			if(token.IsCancellationRequested)
				return;
			var all = replace ? new List<TNode>() : new List<TNode>(items);
			var before = (uint)all.Count;
			all.AddRange(page);
			loader.PostLoadProcessingFunc?.Invoke(all, before);
			if(replace) {
				items = new ObservableCollection<TNode>(all);
				OnPropertyChanged(nameof(Items));
			} else
				foreach(var node in page)
					items.Add(node);
		}

		public IList LoadNodes(int limit)
		{
			var list = new List<TNode>();
			DataLoader?.Load(CancellationToken.None, limit, page => list.AddRange(page));
			return list;
		}
		#endregion

		#region Search
		protected SearchCriterion MakeSearchCriterion<TRoot>() => new SearchCriterion(Search.SearchValues);

		protected ICriterion GetSearchCriterion<TRoot>(params Expression<Func<TRoot, object>>[] properties)
		{
			var criterion = MakeSearchCriterion<TRoot>();
			foreach(var property in properties)
				criterion.By(property);
			return criterion.Finish();
		}

		protected ICriterion GetSearchCriterion(params Expression<Func<object>>[] properties)
		{
			var criterion = new SearchCriterion(Search.SearchValues);
			foreach(var property in properties)
				criterion.By(property);
			return criterion.Finish();
		}
		#endregion

		public virtual void Dispose()
		{
			disposed = true;
			loadCancel?.Cancel();
		}
	}

	/// <summary>A journal with its own unit of work (UoW), reloaded after any commit (IEntityChangeWatcher).</summary>
	public abstract class UowJournalViewModelBase<TNode> : JournalViewModelBase<TNode>
	{
		readonly IEntityChangeWatcher changeWatcher;

		protected UowJournalViewModelBase(IUnitOfWorkFactory unitOfWorkFactory, INavigationManager navigation, IEntityChangeWatcher changeWatcher)
			: base(navigation)
		{
			UoW = unitOfWorkFactory.Create();
			this.changeWatcher = changeWatcher;
			changeWatcher?.BatchSubscribe(OnEntitiesChanged);
		}

		public IUnitOfWork UoW { get; }

		void OnEntitiesChanged(IEnumerable<Type> changedTypes) => JournalViewModelBase.UiInvoke(ReloadIfLoaded);

		public override void Dispose()
		{
			base.Dispose();
			changeWatcher?.Unsubscribe(this);
			UoW.Dispose();
		}
	}

	/// <summary>
	/// A journal of TEntity rows (TNode from ItemsQuery, loaded by ThreadDataLoader) with the standard actions
	/// Добавить/Изменить/Удалить, which open TEntityViewModel (IEntityUoWBuilder) or delete through IDeleteEntityService.
	/// </summary>
	public abstract class EntityJournalViewModelBase<TEntity, TEntityViewModel, TNode> : UowJournalViewModelBase<TNode>
		where TEntity : class
	{
		readonly IDeleteEntityService deleteEntityService;

		protected EntityJournalViewModelBase(IUnitOfWorkFactory unitOfWorkFactory, INavigationManager navigation, IEntityChangeWatcher changeWatcher,
			IDeleteEntityService deleteEntityService = null, ICurrentPermissionService currentPermissionService = null)
			: base(unitOfWorkFactory, navigation, changeWatcher)
		{
			this.deleteEntityService = deleteEntityService;
			var plural = AppellativeOf(typeof(TEntity))?.NominativePlural;
			Title = string.IsNullOrEmpty(plural) ? typeof(TEntity).Name : char.ToUpper(plural[0]) + plural.Substring(1);
			ThreadDataLoader = new ThreadDataLoader<TNode>(unitOfWorkFactory);
			ThreadDataLoader.AddQuery(ItemsQuery);
			DataLoader = ThreadDataLoader;
			CreateNodeActions();
		}

		public ThreadDataLoader<TNode> ThreadDataLoader { get; }

		/// <summary>Runs off the UI thread in the loader's own unit of work.</summary>
		protected abstract IQueryOver<TEntity> ItemsQuery(IUnitOfWork uow);

		public bool VisibleCreateAction { get; set; } = true;

		/// <summary>Replaces the button actions by the standard ones; overrides add theirs after calling it.</summary>
		protected virtual void CreateNodeActions()
		{
			ButtonActionsViewModel.Actions.Clear();
			AddSelectAction();
			ButtonActionsViewModel.AddAction("Добавить", s => OpenDialog(EntityUoWBuilder.ForCreate()), s => true, s => VisibleCreateAction);
			ButtonActionsViewModel.AddAction("Изменить", s => RowOpen(s.First()), s => s.Count() == 1);
			ButtonActionsViewModel.AddAction("Удалить", Delete, s => s.Any(), s => deleteEntityService != null);
		}

		/// <summary>Empties PopupActionsList; overrides add theirs after calling it.</summary>
		protected virtual void CreatePopupActions() => PopupActionsList.Clear();

		protected override void RowOpen(TNode node) => OpenDialog(EntityUoWBuilder.ForOpen(node.GetId()));

		void OpenDialog(IEntityUoWBuilder builder) => NavigationManager.OpenViewModel<TEntityViewModel, IEntityUoWBuilder>(this, builder);

		/// <summary>Each deletion commits and so reloads the journal through the change watcher.</summary>
		void Delete(IEnumerable<TNode> nodes)
		{
			foreach(var node in nodes.ToArray())
				deleteEntityService.DeleteEntity<TEntity>(node.GetId());
		}
	}
}
