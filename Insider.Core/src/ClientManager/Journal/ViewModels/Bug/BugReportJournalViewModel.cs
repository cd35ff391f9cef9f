/*
 * Builds a journal of bug reports and the menu actions that work on selected rows. ItemsQuery
 * turns the filter's status, product, version and stack-trace fields, plus the search text, into
 * one NHibernate QueryOver. Its rows are projected into BugReportJournalNode, newest LastUpdate
 * first. The constructor gets the filter from Autofac, allows multi-row selection and swaps the
 * inherited actions for those made in CreateActions. Those actions open reports, set one status on
 * every selected report, or delete them after a confirmation, and then refresh the list.
 */
using System;
using System.Linq;
using Autofac;
using ClientManager.Journal.Filter.ViewModels.Bug;
using Gamma.Utilities;
using NHibernate;
using NHibernate.Criterion;
using NHibernate.Linq;
using NHibernate.Transform;
using QS.DomainModel.NotifyChange;
using QS.DomainModel.UoW;
using BRAVEBEX.Inside.Domain.Bug;
using BRAVEBEX.Inside.Domain.Production;
using QS.Navigation;
using QS.Project.Journal;
using QS.Project.Services;
using QS.Project.Journal.DataLoader;
using QS.Permissions;
using QS.Utilities;
using Insider.ViewModels.Bug;
using QS.Dialog;

namespace ClientManager.Journal.ViewModels.Bug
{
	public class BugReportJournalViewModel : EntityJournalViewModelBase<BugReport, BugReportViewModel, BugReportJournalNode>
	{
		readonly IInteractiveService interactive;
		public BugReportFilterViewModel Filter { get; private set; }

		public BugReportJournalViewModel(
			IUnitOfWorkFactory unitOfWorkFactory,
			IEntityChangeWatcher changeWatcher,
			IInteractiveService interactive,
			INavigationManager navigationManager,
			ILifetimeScope autofacScope,
			IDeleteEntityService deleteEntityService = null
		) : base(unitOfWorkFactory, navigationManager, changeWatcher, deleteEntityService)
		{
			// Remove asks for confirmation through this service, so a null argument fails here and
			// not at the first delete.
			this.interactive = interactive ?? throw new ArgumentNullException(nameof(interactive));

			// The filter is given this journal as its JournalViewModelBase argument. The same
			// instance serves the base class as JournalFilter and ItemsQuery as the typed Filter.
			JournalFilter = Filter = autofacScope.Resolve<BugReportFilterViewModel>(new TypedParameter(typeof(JournalViewModelBase), this));

			SelectionMode = JournalSelectionMode.Multiple;

			// Clearing first leaves only the actions built in CreateActions in the menu.
			NodeActionsList.Clear();
			CreateActions();
		}

		/// <summary>
		/// Each filter field that is set adds an AND condition. A null status or product and a
		/// blank version or stack trace are skipped, so an empty filter returns every report that
		/// matches the search text.
		/// </summary>
		protected override IQueryOver<BugReport> ItemsQuery(IUnitOfWork uow)
		{
			BugReportJournalNode resultAlias = null;
			BugReport reportAlias = null;
			Product productAlias = null;

			var query = uow.Session.QueryOver<BugReport>(() => reportAlias);
			if(Filter.Status.HasValue)
				query.Where(o => o.Status == Filter.Status);
			if(Filter.Product!=null)
			{
				query.Where(o => o.Product.Id == Filter.Product.Id);
			}
			if(!string.IsNullOrWhiteSpace(Filter.Version))
			{
				query.Where(o => o.VersionString == Filter.Version);
			}
			// MatchMode.Anywhere wraps the text, so "NullReference" becomes LIKE
			// '%NullReference%'.
			if(!string.IsNullOrWhiteSpace(Filter.StackTrace))
				query.Where(Restrictions.Like(Projections.Property<BugReport>(x => x.StackTrace), Filter.StackTrace, MatchMode.Anywhere));
			query.Where(GetSearchCriterion<BugReport>(x => x.Id, x => x.VersionString, x => x.Comments));
			// The left join keeps reports that have no product, and their Product column comes
			// back null. AliasToBean fills nodes by alias, so each alias must match a
			// BugReportJournalNode property name.
			return query.Left.JoinAlias(x => x.Product, () => productAlias)
				.SelectList(list => list
					.Select(() => reportAlias.Id).WithAlias(() => resultAlias.Id)
					.Select(() => reportAlias.Created).WithAlias(() => resultAlias.DateCreated)
					.Select(() => reportAlias.Status).WithAlias(() => resultAlias.StatusEnum)
					.Select(() => reportAlias.LastUpdate).WithAlias(() => resultAlias.LastUpdate)
					.Select(() => productAlias.InternalName).WithAlias(()=>resultAlias.Product)
					.Select(() => reportAlias.Edition).WithAlias(()=>resultAlias.Edition)
					.Select(() => reportAlias.VersionString).WithAlias(()=>resultAlias.Version)
					.Select(() => reportAlias.Count).WithAlias(()=>resultAlias.Count)
					.Select(() => reportAlias.StackTrace).WithAlias(() => resultAlias.StackTrace)
					.Select(() => reportAlias.Comments).WithAlias(()=>resultAlias.Comments)
				)
				.OrderBy(() => reportAlias.LastUpdate).Desc
				.TransformUsing(Transformers.AliasToBean<BugReportJournalNode>());
		}

		void CreateActions()
		{
			// The action is enabled when at least one row is selected, and VisibleEditAction
			// decides whether it is shown. It opens one editor for each selected node and also
			// runs when a row is activated.
			var openAction = new JournalAction(
				"Открыть",
				selected => selected.Any(),
				selected => VisibleEditAction,
				selected => selected.Cast<BugReportJournalNode>().ToList().ForEach(EditEntityDialog)
			);
			NodeActionsList.Add(openAction);
			RowActivatedAction = openAction;

			//Статусы
			var statusAction = new JournalAction(
				"Изменить статус",
				selected => selected.Any(),
				selected => true
			);
			NodeActionsList.Add(statusAction);

			// One child action is made for each BugStatus value. Each lambda captures its own loop
			// variable, so each child sets its own status.
			foreach(BugStatus status in Enum.GetValues(typeof(BugStatus)))
			{
				var action = new JournalAction(
					status.GetEnumTitle(),
					selected => selected.Any(),
					selected => true,
					selected => UpdateStatus(selected.Cast<BugReportJournalNode>().ToArray(), status)
				);

				statusAction.ChildActionsList.Add(action);
			}
			//Удаление
			var removeAction = new JournalAction(
				"Удалить",
				selected => selected.Any(),
				selected => VisibleDeleteAction,
				selected => Remove(selected.Cast<BugReportJournalNode>().ToArray())
			);
			NodeActionsList.Add(removeAction);
		}

		/// <summary>
		/// The update runs as a single bulk UPDATE in a new unit of work, without loading the
		/// entities. The nodes on screen are not changed, so Refresh rereads them.
		/// </summary>
		private void UpdateStatus(BugReportJournalNode[] nodes, BugStatus status)
		{
			using(var uow = UnitOfWorkFactory.Create("Обновление статуса из журнала"))
			{
				var ids = nodes.Select(n => n.Id).ToArray();
				uow.GetAll<BugReport>()
					.Where(bug => ids.Contains(bug.Id))
					.UpdateBuilder()
					.Set(bug => bug.Status, status)
					.Update();
			}
			Refresh(updateStatusBar: true);
		}

		private void Remove(BugReportJournalNode[] nodes)
		{
			// FormatCase picks one of the three wordings from the count of selected nodes.
			if(interactive.Question("Вы действительно хотите удалить " + NumberToTextRus.FormatCase(nodes.Length, "{0} ошибку", "{0} ошибки", "{0} ошибок") + "?"))
			{
				var ids = nodes.Select(n => n.Id).ToArray();
				// This bulk DELETE uses the journal's own UoW, unlike UpdateStatus.
				UoW.GetAll<BugReport>()
					.Where(bug => ids.Contains(bug.Id))
					.Delete();
				Refresh(updateStatusBar: true);
			}
		}
	}

	/// <summary>
	/// This row type is filled by AliasToBean from the projection in ItemsQuery.
	/// </summary>
	public class BugReportJournalNode
	{
		public int Id { get; set; }
		public BugStatus StatusEnum{ get; set; }
		public DateTime DateCreated { get; set; }
		public DateTime LastUpdate { get; set; }
		public string Product { get; set; }
		public string Edition { get; set; }
		public string Version { get; set; }
		public int Count { get; set; }
		public string Comments { get; set; }
		public string StackTrace { get; set; }

		/// <summary>
		/// For example, Id 42, product "X", edition "Pro" and version "1.2" give "Ошибка №42 - X
		/// Pro v.1.2".
		/// </summary>
		public string Title => string.Format("Ошибка №{0} - {1} {2} v.{3}", Id, Product, Edition, Version);
	}
}
