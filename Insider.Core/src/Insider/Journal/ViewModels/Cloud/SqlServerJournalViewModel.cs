/*
 * Lists SqlServer entities in an entity journal that has no filter. Each load builds a query that
 * matches the search text against the id and the server address. The query then projects the id,
 * address and comment into a SqlServerJournalNode through AliasToBean. The address is stored in
 * the node's Address property, which Title returns.
 */
using System.Linq;
using QS.Commands;
using QS.DomainModel.Entity;
using QS.DomainModel.NotifyChange;
using QS.DomainModel.UoW;
using BRAVEBEX.Inside.Domain.Bug;
using BRAVEBEX.Inside.Domain.Cloud;
using BRAVEBEX.Inside.Domain.Production;
using QS.Journal;
using QS.Navigation;
using QS.Permissions;
using QS.Project.Services;
using QS.Project.Journal.DataLoader;
using NHibernate;
using NHibernate.Criterion;
using NHibernate.Transform;
using Insider.ViewModels.Cloud;
using Autofac;

namespace Insider.Journal.ViewModels.Cloud
{
	public class SqlServerJournalViewModel : EntityJournalViewModelBase<SqlServer, SqlServerViewModel, SqlServerJournalNode>
    {
		/// <summary>
		/// Every argument is passed straight to the base class. The optional delete and permission
		/// services may stay null.
		/// </summary>
		public SqlServerJournalViewModel(IUnitOfWorkFactory unitOfWorkFactory, INavigationManager navigationManager, IEntityChangeWatcher changeWatcher, IDeleteEntityService deleteEntityService = null, 
		                                 ICurrentPermissionService currentPermissionService = null) : base(unitOfWorkFactory, navigationManager, changeWatcher, deleteEntityService, currentPermissionService)
        {
        }

		#region EntityJournalViewModelBase

		protected override IQueryOver<SqlServer> ItemsQuery(IUnitOfWork uow)
		{
			var query = uow.Session.QueryOver<SqlServer>();
            // Only the id and the server address take part in search, so text that appears only in
            // Comment finds nothing.
            query.Where(GetSearchCriterion<SqlServer>(x => x.Id, x => x.ServerAddress));

            SqlServerJournalNode resultAlias = null;

            // ServerAddress is projected under the alias Address because the node property has
            // that name.
            query.SelectList(list => list
								 .Select(x => x.Id).WithAlias(() => resultAlias.Id)
                                 .Select(x => x.ServerAddress).WithAlias(() => resultAlias.Address)
                                 .Select(x => x.Comment).WithAlias(() => resultAlias.Comment)
			                ).TransformUsing(Transformers.AliasToBean<SqlServerJournalNode>());

			return query;
		}
        #endregion
    }

}
