/*
 * Lists products in a journal, narrowed by the search text over id and name, with each matching
 * row projected into a flat node. The base class receives the services passed to the constructor
 * and uses ItemsQuery to build its rows.
 */
using System.Linq;
using ClientManager.Journal;
using Insider.ViewModels.Production;
using NHibernate;
using NHibernate.Criterion;
using NHibernate.Transform;
using QS.DomainModel.NotifyChange;
using QS.DomainModel.UoW;
using BRAVEBEX.Inside.Domain.Production;
using QS.Navigation;
using QS.Project.Journal;
using QS.Project.Journal.EntitySelector;
using QS.Project.Search;
using QS.Project.Services;

namespace ClientManager.Journal.ViewModels.Production
{
	public class ProductJournalViewModel : EntityJournalViewModelBase<Product, ProductViewModel, ProductJournalNode>
	{
		public ProductJournalViewModel(
			IUnitOfWorkFactory unitOfWorkFactory, 
			INavigationManager navigationManager,
			IEntityChangeWatcher changeWatcher,
			IDeleteEntityService deleteEntityService = null, 
			QS.Permissions.ICurrentPermissionService currentPermissionService = null
		) : base(unitOfWorkFactory, navigationManager, changeWatcher, deleteEntityService, currentPermissionService)
		{
		}

		protected override IQueryOver<Product> ItemsQuery(IUnitOfWork uow)
		{
			var query = uow.Session.QueryOver<Product>();
			// The search criterion comes from the base class and is applied to both the Id and
			// Name columns.
			query.Where(GetSearchCriterion<Product>(
				x => x.Id,
				x => x.Name
			));
			// The alias stays null because it is only read inside expression trees, where
			// WithAlias takes its property names.
			ProductJournalNode resultAlias = null;
			// Only these four columns are fetched, and AliasToBean copies each one into the node
			// property whose name matches its alias.
			return query.SelectList(list => list
				.Select(x => x.Id).WithAlias(() => resultAlias.Id)
				.Select(x => x.Name).WithAlias(() => resultAlias.Name)
				.Select(x => x.InternalName).WithAlias(() => resultAlias.InternalName)
				.Select(x => x.TelegramForNotify).WithAlias(() => resultAlias.TelegramForNotify)
			).TransformUsing(Transformers.AliasToBean<ProductJournalNode>());
		}
	}
	/// <summary>
	/// The property names must match the aliases used in ItemsQuery, or AliasToBean cannot fill
	/// them.
	/// </summary>
	public class ProductJournalNode  {
		public int Id { get; set; }
		public string Name { get; set; }
		public string InternalName { get; set; }
		public string TelegramForNotify { get; set; }
	}
}
