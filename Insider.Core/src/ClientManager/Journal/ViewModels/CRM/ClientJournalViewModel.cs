/*
 * Builds the client list for the journal. ItemsQuery opens an NHibernate QueryOver over Client,
 * narrows it by the journal's search text across id, name, city and email, and projects those four
 * columns into flat ClientJournalNode rows.
 */
using NHibernate;
using NHibernate.Criterion;
using NHibernate.Transform;
using QS.DomainModel.NotifyChange;
using QS.DomainModel.UoW;
using QS.Navigation;
using QS.Project.Journal;
using QS.Project.Services;
using QS.Permissions;
using BRAVEBEX.Inside.Domain.CRM;

namespace ClientManager.Journal.ViewModels.CRM
{
	public class ClientJournalViewModel : EntityJournalViewModelBase<Client, Insider.ViewModels.CRM.ClientViewModel, ClientJournalNode>
	{
		public ClientJournalViewModel(
			IUnitOfWorkFactory unitOfWorkFactory, INavigationManager navigationManager, 
			IEntityChangeWatcher changeWatcher,
			IDeleteEntityService deleteEntityService = null,
			ICurrentPermissionService currentPermissionService = null)
			: base(unitOfWorkFactory, navigationManager, changeWatcher, deleteEntityService, currentPermissionService)
		{
		}

		protected override IQueryOver<Client> ItemsQuery(IUnitOfWork uow)
		{
			var query = uow.Session.QueryOver<Client>();

			query.Where(GetSearchCriterion<Client>(
				x => x.Id,
				x => x.Name,
				x => x.City,
				x => x.Email
			));

			// resultAlias is only used to name the projected columns through WithAlias.
			// AliasToBean then matches the names Id, Name, City and Email to ClientJournalNode
			// properties, so renaming a property on either side breaks the mapping.
			Client resultAlias = null;
			query.SelectList(list => list
					       .Select(x => x.Id).WithAlias(() => resultAlias.Id)
					       .Select(x => x.Name).WithAlias(() => resultAlias.Name)
					       .Select(x => x.City).WithAlias(() => resultAlias.City)
					       .Select(x => x.Email).WithAlias(() => resultAlias.Email)
				       )
				.TransformUsing(Transformers.AliasToBean<ClientJournalNode>());

			return query;
		}
	}
	/// <summary>
	/// This is a flat row holding one client. Its property names must equal the aliases set in
	/// ItemsQuery, or AliasToBean cannot fill them.
	/// </summary>
	public class ClientJournalNode
	{
		public int Id { get; set; }
		public string City { get; set; }
		public string Name { get; set; }
		public string Email { get; set; }
	}
}
