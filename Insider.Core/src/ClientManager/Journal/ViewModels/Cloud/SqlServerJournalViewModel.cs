/*
 * Lists SQL servers with their Id, address and comment, and matches the search text against the Id
 * and the address. Editing, deletion and permission checks come from the base journal through its
 * constructor arguments.
 */
using NHibernate;
using NHibernate.Transform;
using QS.DomainModel.NotifyChange;
using QS.DomainModel.UoW;
using BRAVEBEX.Inside.Domain.Cloud;
using QS.Navigation;
using QS.Permissions;
using QS.Project.Journal;
using QS.Project.Services;
using Insider.ViewModels.Cloud;

namespace ClientManager.Journal.ViewModels.Cloud
{
	public class SqlServerJournalViewModel : EntityJournalViewModelBase<SqlServer, SqlServerViewModel, SqlServerJournalNode>
	{
		public SqlServerJournalViewModel(IUnitOfWorkFactory unitOfWorkFactory, INavigationManager navigationManager, IEntityChangeWatcher changeWatcher, IDeleteEntityService deleteEntityService = null, ICurrentPermissionService currentPermissionService = null)
			: base(unitOfWorkFactory, navigationManager, changeWatcher, deleteEntityService, currentPermissionService)
		{
		}

		protected override IQueryOver<SqlServer> ItemsQuery(IUnitOfWork uow)
		{
			var query = uow.Session.QueryOver<SqlServer>();

			// With no filter, the search text is the only condition. No ordering is set, so rows
			// come back in whatever order the database returns them.
			query.Where(GetSearchCriterion<SqlServer>(
				x => x.Id,
				x => x.ServerAddress
			));

			SqlServerJournalNode resultAlias = null;
			return query.SelectList(list => list
				.Select(x => x.Id).WithAlias(() => resultAlias.Id)
				.Select(x => x.ServerAddress).WithAlias(() => resultAlias.Address)
				.Select(x => x.Comment).WithAlias(() => resultAlias.Comment)
			)
				.TransformUsing(Transformers.AliasToBean<SqlServerJournalNode>());
		}
	}

	public class SqlServerJournalNode
	{
		public int Id { get; set; }
		public string Address { get; set; }
		public string Comment { get; set; }

		/// <summary>
		/// The server address doubles as the row title.
		/// </summary>
		public string Title => Address;
	}
}
