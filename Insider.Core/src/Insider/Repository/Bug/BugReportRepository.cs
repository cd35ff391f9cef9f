/*
 * Lists the distinct version strings recorded in bug reports for one product, optionally narrowed
 * to one status.
 */
using System.Collections.Generic;
using QS.DomainModel.UoW;
using BRAVEBEX.Inside.Domain.Bug;
using BRAVEBEX.Inside.Domain.Production;

namespace Insider.Repository.Bug
{
	public class BugReportRepository
	{
		public IList<string> GetProductVersions(IUnitOfWork uow, Product product, BugStatus? status)
		{
			var query = uow.Session.QueryOver<BugReport>()
					.Where(b => b.Product == product);
			// A null status means all statuses; Where adds the restriction to the same query
			// object, so the result need not be reassigned.
			if (status != null)
				query.Where (b => b.Status == status);
			               
			return query.Select (QS.Project.Repositories.ProjectionsHelper.Distinct<BugReport> (p => p.VersionString))
				.List<string>();
		}
	}
}
