using System.Collections.Generic;
using QS.DomainModel.UoW;
using BRAVEBEX.Inside.Domain.Production;

namespace Insider.Repository.Production
{
	public class ProductRepository
	{
		public IList<Product> GetActiveProducts(IUnitOfWork uow)
		{
			return uow.Session.QueryOver<Product> ().List();
		}

		public IList<Product> GetProducts(IUnitOfWork uow)
		{
			// Editions are fetched in the same query rather than loaded lazily on first access;
			// the join's repeated rows are folded back to one per product.
			return uow.Session.QueryOver<Product> ().Fetch(p => p.Editions).Eager
				.TransformUsing(NHibernate.Transform.Transformers.DistinctRootEntity).List();
		}
	}
}
