/*
 * Lists Database entities in a journal. The constructor gets a DatabaseFilterViewModel from
 * Autofac, bound to this journal, and keeps it as both JournalFilter and Filter. ItemsQuery is
 * rebuilt on each load. It applies the search text, left-joins account and server, adds the
 * account filter when one is set, and projects each row into a DatabaseJournalNode.
 */
using System;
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
using System.Linq.Expressions;

namespace Insider.Journal.ViewModels.Cloud
{
	public class DatabaseJournalViewModel : EntityJournalViewModelBase<Database, DatabaseViewModel, DatabaseJournalNode>
    {
		public DatabaseFilterViewModel Filter { get; private set; }
        public DatabaseJournalViewModel(IUnitOfWorkFactory unitOfWorkFactory, INavigationManager navigationManager, IEntityChangeWatcher changeWatcher, ILifetimeScope autofacScope, IDeleteEntityService deleteEntityService = null, 
		                                ICurrentPermissionService currentPermissionService = null) : base(unitOfWorkFactory, navigationManager, changeWatcher, deleteEntityService, currentPermissionService)
        {
			// The TypedParameter fills the filter's IJournalViewModel constructor argument with
			// this journal, and the container resolves the other arguments. The typed Filter
			// reference is what ItemsQuery reads.
			this.JournalFilter = Filter = autofacScope.Resolve<DatabaseFilterViewModel>(new TypedParameter(typeof(IJournalViewModel), this));

			CreateButtonActionsViewModel ();
			CreateNodeActions();
		}

		#region EntityJournalViewModelBase

		protected override IQueryOver<Database> ItemsQuery(IUnitOfWork uow)
		{
			var query = uow.Session.QueryOver<Database>();
            // Search text is matched against the id, title, base name, real name and GUID columns.
            query.Where(GetSearchCriterion<Database>(x => x.Id, x => x.BaseTitle, x=>x.BaseName, x => x.RealName, x => x.BaseGuid));

            DatabaseJournalNode resultAlias = null;
            Account accountAlias = null;
            SqlServer sqlServerAlias = null;

            // Left joins keep databases that have no account or server. For those rows Account and
            // Server come back null, and the node's Title then ends in " на ".
            query.Left.JoinAlias(x => x.Account, () => accountAlias).Left.JoinAlias(x => x.Server, () => sqlServerAlias);
			// Filter is read when the query is built, so every reload uses the account chosen at
			// that time, compared by Id.
			if(Filter.Account != null)
			{
				query.Where(() => accountAlias.Id == Filter.Account.Id);
			}

			// Each alias must name a DatabaseJournalNode property for AliasToBean: BaseGuid goes
			// to Guid, the account login goes to Account, and the server address goes to Server.
			query.SelectList(list => list
								 .Select(x => x.Id).WithAlias(() => resultAlias.Id)
								 .Select(x => x.BaseTitle).WithAlias(() => resultAlias.BaseTitle)
						         .Select(x => x.BaseName).WithAlias(() => resultAlias.BaseName)
						         .Select(x => x.RealName).WithAlias(() => resultAlias.RealName)
                                 .Select(x => x.BaseGuid).WithAlias(() => resultAlias.Guid)
                                 .Select(() => accountAlias.Login).WithAlias(() => resultAlias.Account)
						         .Select(() => sqlServerAlias.ServerAddress).WithAlias(() => resultAlias.Server)
			                ).TransformUsing(Transformers.AliasToBean<DatabaseJournalNode>());

			return query;
		}
        #endregion
    }

}
