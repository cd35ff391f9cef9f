/*
 * Lists product versions with usage counts drawn from update requests. The constructor resolves a
 * filter tied to this journal, and ItemsQuery reads that filter on every load to narrow the rows
 * by product and date. Each row's version numbers are rebuilt into a dotted string in SQL.
 * Correlated subqueries match that string against UpdateRequest.ClientVersion to count requests,
 * distinct IPs and distinct serials. Button actions copy one version into a new editor or toggle
 * Disabled for the selection with a bulk update, then reload the journal.
 */
using System;
using System.Linq;
using Autofac;
using Insider.ViewModels.Production;
using NHibernate;
using NHibernate.Criterion;
using NHibernate.Dialect.Function;
using NHibernate.Linq;
using NHibernate.Transform;
using QS.Dialog;
using QS.DomainModel.Entity;
using QS.DomainModel.NotifyChange;
using QS.DomainModel.UoW;
using QS.Extensions.Observable.Collections.List;
using BRAVEBEX.Inside.Domain.Production;
using QS.Journal;
using QS.Journal.Actions;
using QS.Navigation;
using QS.Permissions;
using QS.Project.Domain;
using QS.Project.Journal;
using QS.Project.Services;
using QS.Utilities.Enums;
using QS.Utilities.Text;
using System.Linq.Expressions;

namespace Insider.Journal.ViewModels.Production
{
	public class ProductVersionJournalViewModel: EntityJournalViewModelBase<ProductVersion, ProductVersionViewModel, ProductVersionJournalNode>
	{
		private ProductVersionFilterViewModel Filter;

		public ProductVersionJournalViewModel(
			IUnitOfWorkFactory unitOfWorkFactory,
			ILifetimeScope autofacScope,
			INavigationManager navigationManager,
			IEntityChangeWatcher changeWatcher,
			IDeleteEntityService deleteEntityService = null,
			ICurrentPermissionService currentPermissionService = null
			) : base(unitOfWorkFactory, navigationManager, changeWatcher, deleteEntityService, currentPermissionService)
		{
			Title = "Версии";
			ThreadDataLoader.PageSize = 50;
			TableSelectionMode = JournalSelectionMode.Multiple;
			// Passing this journal as the IJournalViewModel parameter ties the filter to it.
			// Filter must be set before the first load, because ItemsQuery dereferences it without
			// a null check.
			JournalFilter = Filter = autofacScope.Resolve<ProductVersionFilterViewModel>(new TypedParameter(typeof(IJournalViewModel), this));
			// Must run before CreateNodeActions, which adds its actions to ButtonActionsViewModel.
			CreateButtonActionsViewModel();
			CreateNodeActions();
		}

		protected override void CreateNodeActions()
		{
			base.CreateNodeActions();

			ButtonActionsViewModel.AddAction("Скопировать", selected => CopyProductVersion(selected.Cast<object>().ToArray()), selected => selected.Any());
			ButtonActionsViewModel.AddAction(new JournalAction<ProductVersionJournalNode>(
				selected =>
				{
					// The label depends on the whole selection: it offers disabling only when no
					// selected row is disabled. For example, with three rows of which one is
					// disabled, it shows the enable label, and running it sets Disabled to false
					// on all three.
					if(!selected.Any(node => node.Disabled)) {
						return "Выключить";
					} else {
						return "Включить";
					}
				}, 
				selected => SetDisabled(selected.ToArray(), !selected.Any(node => node.Disabled)), 
				selected => selected.Any()
			));
		}

		void CopyProductVersion(object[] nodes)
		{
			// Copying needs exactly one row; any other selection size returns without doing
			// anything.
			if(nodes.Length != 1)
				return;

			var id = DomainHelper.GetId(nodes[0]);

			// Opens a blank editor in create mode and then seeds it from the chosen version's id,
			// so the copy is saved as a new entity.
			NavigationManager.OpenViewModel<ProductVersionViewModel, IEntityUoWBuilder>(this, EntityUoWBuilder.ForCreate()).ViewModel.CopyProductVersionFrom(id);
		}

		void SetDisabled(ProductVersionJournalNode[] nodes, bool disabled)
		{
			var ids = nodes.Select(node => node.Id).ToArray();
			// Runs as one bulk UPDATE over the selected ids without loading the entities, so the
			// rows on screen are stale until the refresh below.
			UoW.GetAll<ProductVersion>().Where(version => ids.Contains(version.Id)).UpdateBuilder().Set(version => version.Disabled, disabled).Update();
			Refresh(true);
		}

		protected override IQueryOver<ProductVersion> ItemsQuery(IUnitOfWork uow)
		{
			ProductVersion productVersionAlias = null;
			Product productAlias = null;
			ProductVersionJournalNode resultAlias = null;

			// A left join keeps versions that have no product; their Product column comes back
			// null.
			var query = uow.Session.QueryOver<ProductVersion>(() => productVersionAlias)
							.Left.JoinAlias(x => x.Product, () => productAlias);

			if(Filter.Product != null)
				query.Where(x => x.Product.Id == Filter.Product.Id);

			if(Filter.StartDate != null)
				query.Where(o => o.Date >= Filter.StartDate);
			// Adding a day and using a strict less-than makes the end date inclusive. With EndDate
			// on the 10th, anything dated before midnight starting the 11th passes.
			if(Filter.EndDate != null)
				query.Where(o => o.Date < Filter.EndDate.Value.AddDays(1));


			IProjection ProductVersionProjection = Projections.SqlFunction(
					new SQLFunctionTemplate(NHibernateUtil.String, "CONCAT_WS('.', ?1, ?2, IF(?3 + ?4 = 0, NULL, ?3), NULLIF(?4, 0))"),
					NHibernateUtil.String,
					Projections.Property(() => productVersionAlias.VersionMajor),
					Projections.Property(() => productVersionAlias.VersionMinor),
					Projections.Property(() => productVersionAlias.VersionBuild),
					Projections.Property(() => productVersionAlias.VersionRevision)
				);

			var RequestsCountSubquery = QueryOver.Of<UpdateRequest>()
				.Where(x => x.Product == productVersionAlias.Product)
				.Where(x => (x.Modification == null && productVersionAlias.Modification == null) || x.Modification == productVersionAlias.Modification)
				.Where(Restrictions.EqProperty(
					Projections.Property<UpdateRequest>(x => x.ClientVersion),
					ProductVersionProjection
				))
				.Select(Projections.Count<UpdateRequest>(x => x.Id));

			// Same correlation as the request count, but it counts distinct ClientIp values.
			var UniqueIpsSubquery = QueryOver.Of<UpdateRequest>()
				.Where(x => x.Product == productVersionAlias.Product)
				.Where(x => (x.Modification == null && productVersionAlias.Modification == null) || x.Modification == productVersionAlias.Modification)
				.Where(Restrictions.EqProperty(
					Projections.Property<UpdateRequest>(x => x.ClientVersion),
					ProductVersionProjection
				))
				.Select(Projections.CountDistinct<UpdateRequest>(x => x.ClientIp));

			// Same correlation again, counting distinct Serial values.
			var UniqueSerialsSubquery = QueryOver.Of<UpdateRequest>()
				.Where(x => x.Product == productVersionAlias.Product)
				.Where(x => (x.Modification == null && productVersionAlias.Modification == null) || x.Modification == productVersionAlias.Modification)
				.Where(Restrictions.EqProperty(
					Projections.Property<UpdateRequest>(x => x.ClientVersion),
					ProductVersionProjection
				))
				.Select(Projections.CountDistinct<UpdateRequest>(x => x.Serial));

			// Searching on the computed version string lets a user type a form such as "1.2.3" and
			// find matching rows.
			query.Where(GetSearchCriterion(
				() => productVersionAlias.Modification,
				() => ProductVersionProjection
			));

			return query
				.SelectList(list => list
					.Select(x => x.Id).WithAlias(() => resultAlias.Id)
					.Select(x => x.Date).WithAlias(() => resultAlias.Date)
					.Select(x => x.Disabled).WithAlias(() => resultAlias.Disabled)
					.Select(x => productAlias.Name).WithAlias(() => resultAlias.Product)
					.Select(x => x.Channel).WithAlias(() => resultAlias.Channel)
					.Select(x => x.Modification).WithAlias(() => resultAlias.Modification)
					.Select(x => x.VersionMajor).WithAlias(() => resultAlias.VersionMajor)
					.Select(x => x.VersionMinor).WithAlias(() => resultAlias.VersionMinor)
					.Select(x => x.VersionBuild).WithAlias(() => resultAlias.VersionBuild)
					.Select(x => x.VersionRevision).WithAlias(() => resultAlias.VersionRevision)
					.Select(x => x.Comment).WithAlias(() => resultAlias.Comment)
					.SelectSubQuery(RequestsCountSubquery).WithAlias(() => resultAlias.RequestsCount)
					.SelectSubQuery(UniqueIpsSubquery).WithAlias(() => resultAlias.UniqueIps)
					.SelectSubQuery(UniqueSerialsSubquery).WithAlias(() => resultAlias.UniqueSerials)
				)
				.TransformUsing(Transformers.AliasToBean<ProductVersionJournalNode>())
				.OrderBy(x => x.Date).Desc
				.ThenBy(x => x.Id).Desc;
		}
	}

	/// <summary>
	/// Row model filled by AliasToBean; property names must match the aliases in ItemsQuery.
	/// </summary>
	public class ProductVersionJournalNode
	{
		public int Id { get; set; }
		public string Product { get; set; }
		public UpdateChannel Channel { get; set; }
		public string Modification { get; set; }
		public bool Disabled { get; set; }
		public DateTime Date { get; set; }
		public uint VersionMajor { get; set; }
		public uint VersionMinor { get; set; }
		public uint VersionBuild { get; set; }
		public uint VersionRevision { get; set; }
		public int RequestsCount { get; set; }
		public int UniqueIps { get; set; }
		public int UniqueSerials { get; set; }
		public string Comment { get; set; }

		/// <summary>
		/// Formatted in C# by VersionHelper, not taken from the SQL projection used to match
		/// requests.
		/// </summary>
		public string FullVersion => VersionHelper.VersionToShortString(VersionMajor, VersionMinor, VersionBuild, VersionRevision);
		public string ChannelText => EnumHelper.GetEnumShortTitle(Channel);
		public string DateText => Date.ToString("d");
		/// <summary>
		/// Disabled versions are drawn gray.
		/// </summary>
		public string RowColor => Disabled ? "gray" : "black";

		public string RequestsCountTooltip => $"Количество запросов к сервису обновлений от версии {FullVersion}";
		public string UniqueIpsTooltip => $"Уникальных IP в запросах сервису обновлений от версии {FullVersion}";
		public string UniqueSerialsTooltip => $"Уникальных серийных номеров в запросах сервису обновлений от версии {FullVersion}";

	}
}
