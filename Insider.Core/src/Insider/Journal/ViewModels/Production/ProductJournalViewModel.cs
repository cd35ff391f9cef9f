/*
 * Lists products in a journal. The query keeps Product rows that match the search text, projects
 * four columns and turns each row into a ProductJournalNode by alias-to-bean. The constructor only
 * passes its factories and services to the base class, and the generic arguments pair Product with
 * ProductViewModel.
 */
using System.Linq;
using Insider.Repository.Production;
using Insider.ViewModels.Production;
using NHibernate.Transform;
using QS.DomainModel.NotifyChange;
using QS.DomainModel.UoW;
using BRAVEBEX.Inside.Domain.Production;
using QS.Journal;
using QS.Journal.Search;
using QS.Navigation;
using QS.Project.Services;
using QS.Permissions;
using NHibernate;

namespace Insider.Journal.ViewModels.Production
{
	public class ProductJournalViewModel: EntityJournalViewModelBase<Product, ProductViewModel, ProductJournalNode>
	{
		public ProductJournalViewModel(
		IUnitOfWorkFactory unitOfWorkFactory,
		INavigationManager navigationManager,
		IEntityChangeWatcher changeWatcher,
		IDeleteEntityService deleteEntityService = null,
		ICurrentPermissionService currentPermissionService = null) 
			: base (unitOfWorkFactory, navigationManager, changeWatcher, deleteEntityService, currentPermissionService)
		{
		}

		protected override IQueryOver<Product> ItemsQuery(IUnitOfWork uow)
		{
			// Search text is matched against Id and Name only, so InternalName and
			// TelegramForNotify appear in the list but cannot be searched.
			IQueryOver<Product, Product> query = uow.Session.QueryOver<Product>().Where(GetSearchCriterion<Product>(x => x.Id, x => x.Name));
			// resultAlias stays null and is never dereferenced; it is only read inside the
			// WithAlias expressions, which take property names from it.
			ProductJournalNode resultAlias = null;

			// AliasToBean fills each ProductJournalNode property whose name equals an alias, so a
			// new column needs both a Select with WithAlias here and a matching settable property
			// on the node.
			return query.SelectList(list => list
				.Select(x => x.Id).WithAlias(() => resultAlias.Id)
				.Select(x => x.Name).WithAlias(() => resultAlias.Name)
				.Select(x => x.InternalName).WithAlias(() => resultAlias.InternalName)
				.Select(x => x.TelegramForNotify).WithAlias(() => resultAlias.TelegramForNotify)
				)
			.TransformUsing(Transformers.AliasToBean<ProductJournalNode>());
		}
	}

	/// <summary>
	/// Row shape for the journal, filled only through the aliased projection above.
	/// </summary>
	public class ProductJournalNode
	{
		public int Id { get; set; }
		public string Name { get; set; }
		public string InternalName { get; set; }
		public string TelegramForNotify { get; set; }
	}
}
