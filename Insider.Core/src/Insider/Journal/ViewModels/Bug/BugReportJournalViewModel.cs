/*
 * Lists bug reports in a journal whose rows are flat nodes, filtered by a filter view model
 * resolved from Autofac and by the journal's text search. ItemsQuery turns the filter state into
 * an NHibernate QueryOver and projects each report into a BugReportJournalNode through
 * alias-to-bean mapping. Button actions reload the selected reports as full entities and pass them
 * to a change-status or mark-as-fixed dialog, refreshing the list only when that dialog closes by
 * saving. A context-menu action copies a single report's number to the clipboard.
 */
using System;
using System.Linq;
using Autofac;
using Insider.ViewModels.Bug;
using NHibernate;
using NHibernate.Criterion;
using NHibernate.Linq;
using NHibernate.Transform;
using QS.Dialog;
using QS.DomainModel.NotifyChange;
using QS.DomainModel.UoW;
using BRAVEBEX.Inside.Domain.Bug;
using BRAVEBEX.Inside.Domain.Production;
using QS.Journal;
using QS.Journal.Actions;
using QS.Journal.Search;
using QS.Navigation;
using QS.Project.Journal;
using QS.Project.Services;
using QS.Utilities;
using QS.Utilities.Text;

namespace Insider.Journal.ViewModels.Bug
{
	public class BugReportJournalViewModel : EntityJournalViewModelBase<BugReport, BugReportViewModel, BugReportJournalNode>
	{
		private readonly IInteractiveService interactive;
		private readonly IClipboardService clipboardService;

		public BugReportFilterViewModel Filter { get; private set; }

		public BugReportJournalViewModel(
			IUnitOfWorkFactory unitOfWorkFactory,
			IEntityChangeWatcher changeWatcher,
			IInteractiveService interactive,
			INavigationManager navigationManager,
			ILifetimeScope autofacScope, 
			IClipboardService clipboardService,
			IDeleteEntityService deleteEntityService = null
		) : base(unitOfWorkFactory, navigationManager, changeWatcher, deleteEntityService)
		{
			this.interactive = interactive ?? throw new ArgumentNullException(nameof(interactive));
			this.clipboardService = clipboardService ?? throw new ArgumentNullException(nameof(clipboardService));

			// The filter receives this journal as its IJournalViewModel and is stored both as the
			// base JournalFilter and as the typed Filter that ItemsQuery reads, so it must be set
			// before any query runs.
			JournalFilter = Filter = autofacScope.Resolve<BugReportFilterViewModel>(new TypedParameter(typeof(IJournalViewModel), this));
			// Multiple selection lets the status and fixed actions act on several reports in one
			// dialog.
			TableSelectionMode = JournalSelectionMode.Multiple;
			VisibleCreateAction = false;
			CreateButtonActionsViewModel();
			CreateNodeActions();
			CreatePopupActions();
		}

		protected override IQueryOver<BugReport> ItemsQuery(IUnitOfWork uow)
		{
			BugReportJournalNode resultAlias = null;
			BugReport reportAlias = null;
			Product productAlias = null;

			var query = uow.Session.QueryOver<BugReport>(() => reportAlias);

			// Each filter value adds an AND restriction only when it is set; a blank or
			// whitespace-only version or stack trace adds nothing.
			if(Filter.Status.HasValue)
				query.Where(o => o.Status == Filter.Status.Value);

			if(Filter.Product != null)
			{
				query.Where(o => o.Product.Id == Filter.Product.Id);
			}

			if(!String.IsNullOrWhiteSpace(Filter.Version))
				query.Where(o => o.VersionString == Filter.Version);

			if(!String.IsNullOrWhiteSpace(Filter.StackTrace))
			{
				// The backslash is doubled first so the escapes added afterwards are not doubled
				// again; typed % and _ then match literally. For example, 50%_a\b becomes
				// 50\%\_a\\b, which is then matched anywhere in the stack trace.
				var searchString = Filter.StackTrace
									 .Replace(@"\", @"\\")
									 .Replace("%", @"\%")
									 .Replace("_", @"\_");
				query.Where(
					Restrictions.Like(
						Projections.Property<BugReport>(x => x.StackTrace),
						searchString,
						MatchMode.Anywhere
					)
				);
			}

			// The journal's free-text search is matched against the report id, version string and
			// comments.
			query.Where(GetSearchCriterion<BugReport>(
				x => x.Id,
				x => x.VersionString,
				x => x.Comments
			));
			// The left join keeps reports that have no product, with a null Product column. Each
			// alias must match a node property name for AliasToBean to fill it, and rows come most
			// recently updated first.
			return query
				.Left.JoinAlias(o => o.Product, () => productAlias)
				.SelectList(list => list
					.Select(() => reportAlias.Id).WithAlias(() => resultAlias.Id)
					.Select(() => reportAlias.Created).WithAlias(() => resultAlias.DateCreated)
					.Select(() => reportAlias.Status).WithAlias(() => resultAlias.StatusEnum)
					.Select(() => reportAlias.LastUpdate).WithAlias(() => resultAlias.LastUpdate)
					.Select(() => productAlias.InternalName).WithAlias(() => resultAlias.Product)
					.Select(() => reportAlias.Edition).WithAlias(() => resultAlias.Edition)
					.Select(() => reportAlias.VersionString).WithAlias(() => resultAlias.Version)
					.Select(() => reportAlias.Count).WithAlias(() => resultAlias.Count)
					.Select(() => reportAlias.StackTrace).WithAlias(() => resultAlias.StackTrace)
					.Select(() => reportAlias.Comments).WithAlias(() => resultAlias.Comments)
					.Select(() => reportAlias.FixedInVersion).WithAlias(() => resultAlias.FixedInVersion)
				).OrderBy(() => reportAlias.LastUpdate).Desc
				.TransformUsing(Transformers.AliasToBean<BugReportJournalNode>());
		}

		protected override void CreatePopupActions()
		{
			base.CreatePopupActions();
			// The copy action only applies when exactly one row is selected.
			PopupActionsList.Add(new JournalAction(
				"Скопировать номер ошибки",
				(selected) => selected.Length == 1,
				(selected) => true,
				CopyErrorNumber
				)
			);
		}

		void CopyErrorNumber(object[] nodes)
		{
			// The check is repeated here so that any other selection size does nothing.
			if(nodes.Length == 1 && nodes[0] is BugReportJournalNode node)
			{
				clipboardService.SetText(node.Id.ToString());
			}
		}
		

		protected override void CreateNodeActions()
		{
			base.CreateNodeActions();

			var changeStatusAction = new JournalAction<BugReportJournalNode>(
				"Изменить статус",
				(selected) => OpenChangeStatus(selected.ToArray()),
				(selected) => selected.Any(),
				(selected) => true);
			// The change-status action is added to the journal's button bar and works on every
			// selected node.
			ButtonActionsViewModel.AddAction(changeStatusAction);

			var markAsFixedAction = new JournalAction<BugReportJournalNode>(
				"Исправлено",
				(selected) => OpenMarkAsFixed(selected.ToArray()),
				(selected) => selected.Any(),
				(selected) => true);
			ButtonActionsViewModel.AddAction(markAsFixedAction);
		}

		private void OpenChangeStatus(BugReportJournalNode[] nodes)
		{
			var ids = nodes.Select(n => n.Id).ToArray();
			// Nodes hold only projected columns, so full entities are reloaded by id through the
			// journal's unit of work before being passed to the dialog.
			var reports = UoW.GetAll<BugReport>().Where(b => ids.Contains(b.Id)).ToArray();

			var changeStatusPage = NavigationManager.OpenViewModel<ChangeStatusViewModel, BugReport[]>(this, reports);
			// Cancelling leaves the list as it is; only a save triggers a reload.
			changeStatusPage.PageClosed += (sender, args) =>
			{
				if(args.CloseSource == CloseSource.Save)
					Refresh();
			};
		}

		private void OpenMarkAsFixed(BugReportJournalNode[] nodes)
		{
			var ids = nodes.Select(n => n.Id).ToArray();
			// Same reload-by-id step as in OpenChangeStatus, so the dialog edits loaded entities
			// rather than the row nodes.
			var reports = UoW.GetAll<BugReport>().Where(b => ids.Contains(b.Id)).ToArray();

			var markAsFixedPage = NavigationManager.OpenViewModel<MarkAsFixedViewModel, BugReport[]>(this, reports);
			markAsFixedPage.PageClosed += (sender, args) =>
			{
				if(args.CloseSource == CloseSource.Save)
					Refresh();
			};
		}

		void Remove(BugReportJournalNode[] nodes)
		{
			if(interactive.Question("Вы действительно хотите удалить " + NumberToTextRus.FormatCase(nodes.Length, "{0} ошибку", "{0} ошибки", "{0} ошибок") + "?")) {
				var ids = nodes.Select(n => n.Id).ToArray();
				UoW.GetAll<BugReport>()
					.Where(bug => ids.Contains(bug.Id))
					.Delete();
				Refresh();
			}
		}
	}
	/// <summary>
	/// Flat row filled by AliasToBean; its property names are the projection aliases used in
	/// ItemsQuery.
	/// </summary>
	public class BugReportJournalNode
	{
		public int Id { get; set; }

		public BugStatus StatusEnum { get; set; }

		public DateTime DateCreated { get; set; }

		public DateTime LastUpdate { get; set; }

		public string Product { get; set; }

		public string Edition { get; set; }

		public string Version { get; set; }

		public int Count { get; set; }

		public string Comments { get; set; }

		public string StackTrace { get; set; }

		public string FixedInVersion { get; set; }

		public string VersionShort => Version.VersionToShortString();

		/// <summary>
		/// With Id 12, Product A, Edition B and Version 1.2.3 this gives "Ошибка №12 - A B
		/// v.1.2.3".
		/// </summary>
		public string Title => string.Format("Ошибка №{0} - {1} {2} v.{3}", Id, Product, Edition, Version);
	}
}
