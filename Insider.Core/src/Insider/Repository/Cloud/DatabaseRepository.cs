/*
 * Looks up Database entities through the session of a unit of work supplied once at construction.
 */
using System;
using System.Linq;
using NHibernate.Linq;
using QS.DomainModel.UoW;
using BRAVEBEX.Inside.Domain.Cloud;

namespace Insider.Repository.Cloud
{
	public class DatabaseRepository
	{
		private readonly IUnitOfWork UoW;

		public DatabaseRepository (IUnitOfWork uoW)
		{
			UoW = uoW;
		}

		public Database GetByGuid(Guid guid)
		{
			// Null when no row has the guid; SingleOrDefault throws if several do.
			return UoW.Session.Query<Database>().SingleOrDefault(d => d.BaseGuid == guid);
		}

		public Database GetByBaseNameAndAccount(string baseName, int accountId)
		{
			return UoW.Session.Query<Database>().FirstOrDefault(d => d.BaseName == baseName && d.Account.Id == accountId);
		}
	}
}
