/*
 * Reads the distinct product names found in telemetry records, and the distinct versions reported
 * under one product name.
 */
using System.Collections.Generic;
using NHibernate.Criterion;
using QS.DomainModel.UoW;
using BRAVEBEX.Inside.Domain.Usage;

namespace Insider.Repository.Usage
{
	public class TelemetryRepository
	{
		public IList<string> GetProductsNames(IUnitOfWork uow)
		{
			return uow.Session.QueryOver<Telemetry> ().Select (Projections.Distinct(Projections.Property<Telemetry>(b => b.Product))).List<string> ();
		}
		public IList<string> GetProductVersions(IUnitOfWork uow, string product)
		{
			// The product is matched by its string value, as returned by GetProductsNames.
			return uow.Session.QueryOver<Telemetry> ()
				.Where (b => b.Product == product)
				.Select (Projections.Distinct(Projections.Property<Telemetry>(b => b.Version)))
				.List<string> ();
		}
	}
}
