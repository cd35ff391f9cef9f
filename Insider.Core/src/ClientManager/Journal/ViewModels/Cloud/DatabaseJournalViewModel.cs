/*
 * Lists cloud databases in a journal that can be narrowed to one account. The constructor resolves
 * a DatabaseFilterViewModel from Autofac and makes it the journal filter. ItemsQuery matches the
 * search text and left-joins the account and the SQL server. It applies the filter's account and
 * projects rows into DatabaseJournalNode, which also builds a combined title.
 */
using Autofac;
using ClientManager.Journal.Filter.ViewModels.Cloud;
using Insider.ViewModels.Cloud;
using NHibernate;
using NHibernate.Criterion;
using NHibernate.Transform;
using QS.DomainModel.NotifyChange;
using QS.DomainModel.UoW;
using BRAVEBEX.Inside.Domain.Cloud;
using QS.Navigation;
using QS.Project.Journal;
using QS.Project.Services;
using System;
using QS.Permissions;

namespace ClientManager.Journal.ViewModels.Cloud
{
	public class DatabaseJournalViewModel : EntityJournalViewModelBase<Database, DatabaseViewModel, DatabaseJournalNode>
	{
		public DatabaseFilterViewModel Filter { get; private set; }
		public DatabaseJournalViewModel(
			IUnitOfWorkFactory unitOfWorkFactory,
			INavigationManager navigationManager,
			IEntityChangeWatcher changeWatcher,
			ILifetimeScope autofacScope,
			IDeleteEntityService deleteEntityService = null,
			ICurrentPermissionService currentPermissionService = null
		) : base(unitOfWorkFactory, navigationManager, changeWatcher, deleteEntityService, currentPermissionService)
		{
			// The filter receives this journal as its JournalViewModelBase parameter. Filter must
			// be assigned before any query, since ItemsQuery reads Filter.Account without a null
			// check.
			this.JournalFilter = Filter = autofacScope.Resolve<DatabaseFilterViewModel>(new TypedParameter(typeof(JournalViewModelBase), this));
		}

		protected override IQueryOver<Database> ItemsQuery(IUnitOfWork uow)
		{
			var query = uow.Session.QueryOver<Database>();

			// The search covers Id, the three name columns and the GUID, but not the account login
			// or the server address.
			query.Where(GetSearchCriterion<Database>(
				x => x.Id,
				x => x.BaseTitle,
				x => x.BaseName,
				x => x.RealName,
				x => x.BaseGuid
			));

			DatabaseJournalNode resultAlias = null;
			Account accountAlias = null;
			SqlServer sqlServerAlias = null;

			// Both joins are left joins, so databases without an account or a server stay listed
			// with null Account or Server.
			query.Left.JoinAlias(x => x.Account, () => accountAlias)
			.Left.JoinAlias(x => x.Server, () => sqlServerAlias);

			// The condition uses accountAlias, so it must come after the join that binds that
			// alias. When no account is chosen, every database is listed.
			if(Filter.Account is {})
				query.Where(() => accountAlias.Id == Filter.Account.Id);

			query.SelectList(list => list
				.Select(x => x.Id).WithAlias(() => resultAlias.Id)
				.Select(x => x.BaseTitle).WithAlias(() => resultAlias.BaseTitle)
				.Select(x => x.BaseName).WithAlias(() => resultAlias.BaseName)
				.Select(x => x.RealName).WithAlias(() => resultAlias.RealName)
				.Select(x => x.BaseGuid).WithAlias(() => resultAlias.Guid)
				.Select(() => accountAlias.Login).WithAlias(() => resultAlias.Account)
				.Select(() => sqlServerAlias.ServerAddress).WithAlias(() => resultAlias.Server)
			)
			.TransformUsing(Transformers.AliasToBean<DatabaseJournalNode>());

			return query;
		}
	}
	public class DatabaseJournalNode
	{
		public int Id { get; set; }
		public string Account { get; set; }
		public string BaseTitle { get; set; }
		public string BaseName { get; set; }
		public string RealName { get; set; }
		public string Server { get; set; }
		public Guid? Guid { get; set; }

		/// <summary>
		/// Joins the real name and the server address with " на ". A null part becomes an empty
		/// string, so a database without a server shows only its name and the joiner.
		/// </summary>
		public virtual string Title => RealName + " на " + Server;
	}
}
