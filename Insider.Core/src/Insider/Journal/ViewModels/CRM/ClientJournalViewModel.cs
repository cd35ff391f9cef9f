/*
 * Supplies the rows of the client journal. The base journal calls ItemsQuery with its unit of
 * work, and the query narrows clients by the user's search text. It then projects five columns
 * straight into ClientJournalNode objects rather than loading whole Client entities.
 */
using NHibernate;
using NHibernate.Transform;
using QS.DomainModel.UoW;
using BRAVEBEX.Inside.Domain.CRM;
using BRAVEBEX.Inside.Domain.Production;
using QS.Journal;
using QS.Navigation;
using QS.Permissions;
using QS.Project.Services;
using Insider.ViewModels.CRM;
using QS.DomainModel.NotifyChange;

namespace Insider.Journal.ViewModels.CRM
{
	public class ClientJournalViewModel : EntityJournalViewModelBase<Client, ClientViewModel, ClientJournalNode>
	{
		public ClientJournalViewModel(
			IUnitOfWorkFactory unitOfWorkFactory,
			INavigationManager navigationManager,
			IEntityChangeWatcher changeWatcher,
			IDeleteEntityService deleteEntityService = null,
			ICurrentPermissionService currentPermissionService = null
			) : base(unitOfWorkFactory, navigationManager, changeWatcher, deleteEntityService, currentPermissionService) { }

		protected override IQueryOver<Client> ItemsQuery(IUnitOfWork uow)
		{
			var query = uow.Session.QueryOver<Client>();
		
			// The search text is tried against the id, name, city, email and email notification
			// columns, so a client can be found by any of them.
			query.Where(GetSearchCriterion<Client>(
				x => x.Id,
				x => x.Name,
				x => x.City,
				x => x.Email,
				x => x.EmailNotification
			));

			ClientJournalNode resultAlias = null;

			// AliasToBean fills each node by matching alias names to property names, which is why
			// EmailNotification is projected under the EmailNotify alias.
			return query
				.SelectList(list => list
							.Select(x => x.Id).WithAlias(() => resultAlias.Id)
							.Select(x => x.Name).WithAlias(() => resultAlias.Name)
							.Select(x => x.City).WithAlias(() => resultAlias.City)
							.Select(x => x.Email).WithAlias(() => resultAlias.Email)
							.Select(x => x.EmailNotification).WithAlias(() => resultAlias.EmailNotify)
				 		)
				.TransformUsing(Transformers.AliasToBean<ClientJournalNode>());
		}
	}

	public class ClientJournalNode
	{
		public int Id { get; set; }
		public string City { get; set; }
		public string Name { get; set; }
		public string Email{ get; set; }
		public string EmailNotify { get; set; }
	}
}
