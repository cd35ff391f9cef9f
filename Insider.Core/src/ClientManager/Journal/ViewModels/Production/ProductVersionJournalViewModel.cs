/*
 * Lists product versions, filtered by product and date range and sorted newest date first, with
 * statistics on update requests. The constructor resolves the filter view model from Autofac,
 * handing this journal to it, and keeps it both as JournalFilter and in the private Filter field
 * that ItemsQuery reads. It also adds a copy action. ItemsQuery renders each version as a dotted
 * string in SQL. Three correlated subqueries match UpdateRequest rows on product, modification and
 * that string, and count all requests, distinct client IPs and distinct serials.
 */
using System;
using System.Linq;
using ClientManager.Journal.Filter.ViewModels.Production;
using Autofac;
using QS.DomainModel.Entity;
using QS.DomainModel.NotifyChange;
using QS.DomainModel.UoW;
using QS.Navigation;
using QS.Project.Domain;
using QS.Project.Journal;
using QS.Project.Services;
using QS.Permissions;
using QS.Project.Journal.DataLoader;
using NHibernate;
using NHibernate.Criterion;
using NHibernate.Dialect.Function;
using NHibernate.Transform;
using BRAVEBEX.Inside.Domain.Production;
using QS.Utilities.Text;

namespace ClientManager.Journal.ViewModels.Production
{
	public class ProductVersionJournalViewModel : EntityJournalViewModelBase<ProductVersion, Insider.ViewModels.Production.ProductVersionViewModel, ProductVersionJournalNode>
	{
		public ProductVersionJournalViewModel (
			IUnitOfWorkFactory unitOfWorkFactory, ILifetimeScope autofacScope, INavigationManager navigationManager,
			IEntityChangeWatcher changeWatcher,
			IDeleteEntityService deleteEntityService = null,
			ICurrentPermissionService currentPermissionService = null)
			: base(unitOfWorkFactory, navigationManager, changeWatcher, deleteEntityService, currentPermissionService)
		{
			Title = "Версии";

			// The TypedParameter supplies this journal as the filter's JournalViewModelBase
			// constructor argument.
			JournalFilter = Filter = autofacScope.Resolve<ProductVersionFilterViewModel>(new TypedParameter(typeof(JournalViewModelBase), this));
			// The action is enabled for any non-empty selection, but CopyProductVersion does
			// nothing unless exactly one row is selected.
			NodeActionsList.Add(new JournalAction("Скопировать", selected => selected.Any(), selected => true, CopyProductVersion));
		}

		private void CopyProductVersion(object[] nodes)
		{
			if(nodes.Length != 1){
				return;
			}
			int versionId = nodes[0].GetId();
			var page = NavigationManager.OpenViewModel<Insider.ViewModels.Production.ProductVersionViewModel, IEntityUoWBuilder>(
				this, EntityUoWBuilder.ForCreate()
			);
			// The copy is applied after the page opens in create mode, so it produces a new
			// version and leaves the original unchanged.
			page.ViewModel.CopyProductVersionFrom(versionId);
		}

		#region implemented abstract members of EntityJournalViewModelBase
		/// <summary>
		/// Set once in the constructor. ItemsQuery reads the filter's current values each time it
		/// builds the query, so changes to the filter take effect on the next load.
		/// </summary>
		private ProductVersionFilterViewModel Filter;

		protected override IQueryOver<ProductVersion> ItemsQuery(IUnitOfWork uow)
		{
			ProductVersion productVersionAlias = null;
			Product productAlias = null;
			ProductVersionJournalNode resultAlias = null;

			var query = uow.Session.QueryOver(() => productVersionAlias)
			.Left.JoinAlias(a => a.Product, () => productAlias);

			if(Filter.Product != null) {
					query.Where(c => c.Product.Id == Filter.Product.Id);
			}

			if(Filter.StartDate.HasValue) {
					query.Where(o => o.Date >= Filter.StartDate.Value);
			}
			if(Filter.EndDate.HasValue) {
					// Adding a day and comparing with < makes the end date inclusive. Versions
					// dated at any time on the chosen end day are kept, and the next day's are
					// not.
					query.Where(o => o.Date < Filter.EndDate.Value.AddDays(1));
			}
			
			IProjection ProductVersionProjection = Projections.SqlFunction(
				new SQLFunctionTemplate(NHibernateUtil.String, "CONCAT_WS('.', ?1, ?2, IF(?3 + ?4 = 0, NULL, ?3), NULLIF(?4, 0))"),
				NHibernateUtil.String,
				Projections.Property(() => productVersionAlias.VersionMajor),
				Projections.Property(() => productVersionAlias.VersionMinor),
				Projections.Property(() => productVersionAlias.VersionBuild),
				Projections.Property(() => productVersionAlias.VersionRevision)
				);
			// This is a correlated subquery on the outer version row. Modifications match when
			// both are null or when they are equal, because an equality test on NULL alone never
			// succeeds in SQL. ClientVersion must equal the rendered string exactly, so requests
			// count only if the client reported its version in that short form.
			QueryOver<UpdateRequest> RequestsCountSubquery = QueryOver.Of<UpdateRequest>()
				.Where(x => x.Product == productVersionAlias.Product)
				.Where(x => x.Modification == null && productVersionAlias.Modification == null || x.Modification == productVersionAlias.Modification)
				.Where(Restrictions.EqProperty(Projections.Property<UpdateRequest>(x => x.ClientVersion), ProductVersionProjection))
				.Select(Projections.Count<UpdateRequest>(x => x.Id));
			// This uses the same match as the request count but counts distinct client IPs.
			QueryOver<UpdateRequest> UniqueIpsSubquery = QueryOver.Of<UpdateRequest>()
				.Where(x => x.Product == productVersionAlias.Product)
				.Where(x => x.Modification == null && productVersionAlias.Modification == null || x.Modification == productVersionAlias.Modification)
				.Where(Restrictions.EqProperty(Projections.Property<UpdateRequest>(x => x.ClientVersion), ProductVersionProjection))
				.Select(Projections.CountDistinct<UpdateRequest>(x => x.ClientIp));
			// This uses the same match again but counts distinct serials.
			QueryOver<UpdateRequest> UniqueSerialsSubquery = QueryOver.Of<UpdateRequest>()
				.Where(x => x.Product == productVersionAlias.Product)
				.Where(x => x.Modification == null && productVersionAlias.Modification == null || x.Modification == productVersionAlias.Modification)
				.Where(Restrictions.EqProperty(Projections.Property<UpdateRequest>(x => x.ClientVersion), ProductVersionProjection))
				.Select(Projections.CountDistinct<UpdateRequest>(x => x.Serial));

			// Search text is tested against the modification and the rendered version string, not
			// against the separate number columns.
			query.Where(GetSearchCriterion(
				() => productVersionAlias.Modification,
				() => ProductVersionProjection
			));

			// Each subquery runs once per version row. Versions with the same Date are ordered by
			// Id, highest first.
			query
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
				.SelectSubQuery<UpdateRequest>(RequestsCountSubquery).WithAlias(() => resultAlias.RequestsCount)
				.SelectSubQuery<UpdateRequest>(UniqueIpsSubquery).WithAlias(() => resultAlias.UniqueIps)
				.SelectSubQuery<UpdateRequest>(UniqueSerialsSubquery).WithAlias(() => resultAlias.UniqueSerials)
				)
			.TransformUsing(Transformers.AliasToBean<ProductVersionJournalNode>())
			.OrderBy(x => x.Date).Desc
			.ThenBy(x => x.Id).Desc
			;

			return query;
		}
		#endregion
	}
	/// <summary>
	/// A flat row for one version. Property names must match the aliases in ItemsQuery for
	/// AliasToBean to fill them.
	/// </summary>
	public class ProductVersionJournalNode {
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
		/// <summary>
		/// Computed in code by VersionHelper from the four numbers, not read from the query's SQL
		/// version string.
		/// </summary>
		public string FullVersion => VersionHelper.VersionToShortString(VersionMajor, VersionMinor, VersionBuild, VersionRevision);
		/// <summary>
		/// These three counts come from the correlated subqueries in ItemsQuery.
		/// </summary>
		public int RequestsCount { get; set; }
		public int UniqueIps { get; set; }
		public int UniqueSerials { get; set; }
		public string Comment { get; set; }
	}
}
