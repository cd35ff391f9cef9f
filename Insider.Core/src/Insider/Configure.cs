/*
 * Builds the deletion rules for the domain entities. Each entity is registered with
 * AddHibernateDeleteInfo. For each one, AddDeleteDependence lists the dependent entities that are
 * deleted along with it, and AddClearDependence lists those that stay and only have their
 * reference to it cleared. DependencyInjection runs this on the singleton DeleteConfiguration when
 * the container first activates it.
 */
using NLog;
using BRAVEBEX.Inside.Domain.Bug;
using BRAVEBEX.Inside.Domain.CRM;
using BRAVEBEX.Inside.Domain.Production;
using BRAVEBEX.Inside.Domain.Usage;
using BRAVEBEX.Inside.Domain.Cloud;
using QS.Project.Domain;
using QS.Deletion.Configuration;
using BRAVEBEX.Inside.Domain;

namespace Insider
{
	public static class Configure
	{
		static Logger logger = LogManager.GetCurrentClassLogger();

		public static DeleteConfiguration ConfigureDeletion(DeleteConfiguration config)
		{
			logger.Info("Настройка параметров удаления...");
			// Deleting an Account deletes its CloudUsers and Databases. Its CloudSessions survive
			// with their Account reference cleared.
			config.AddHibernateDeleteInfo<Account>()
				.AddDeleteDependence<CloudUser>(x => x.Account)
				.AddDeleteDependence<Database>(x => x.Account)
				.AddClearDependence<CloudSession>(x => x.Account)
				;
			// Entities registered without dependencies can still be deleted here, and nothing is
			// listed as following them.
			config.AddHibernateDeleteInfo<ApiToken>();
			config.AddHibernateDeleteInfo<CloudUser>()
				.AddDeleteDependence<BaseAccess>(x => x.User)
				.AddClearDependence<CloudSession>(x => x.User)
				;
			config.AddHibernateDeleteInfo<Database>()
				.AddDeleteDependence<BaseAccess>(x => x.Database)
				.AddDeleteDependence<ApiToken>(x => x.Database)
				.AddClearDependence<CloudSession>(x => x.Database)
				;
			config.AddHibernateDeleteInfo<BaseAccess>();
			config.AddHibernateDeleteInfo<SqlServer>()
				.AddDeleteDependence<Database>(x => x.Server)
				;
			config.AddHibernateDeleteInfo<CloudSession>();
			config.AddHibernateDeleteInfo<Product>()
				.AddDeleteDependence<Database>(x => x.Product)
				.AddDeleteDependence<ProductEdition>(x => x.Product)
				.AddDeleteDependence<ProductVersion>(x => x.Product)
				.AddDeleteDependence<UpdateRequest>(x => x.Product)
				.AddDeleteDependence<BugReport>(x => x.Product)
				;
			config.AddHibernateDeleteInfo<ProductVersion>();
			config.AddHibernateDeleteInfo<ProductEdition>();
			config.AddHibernateDeleteInfo<UpdateRequest>();
			// A deleted Client takes its Accounts and SerialNumbers with it. CloudUsers of that
			// client only lose their Client reference.
			config.AddHibernateDeleteInfo<Client>()
				.AddClearDependence<CloudUser>(x => x.Client)
				.AddDeleteDependence<Account>(x => x.Client)
				.AddDeleteDependence<SerialNumber>(x => x.Client)
				;
			config.AddHibernateDeleteInfo<SerialNumber>();
			// Messages are deleted with their RootReport, and the BugReport itself is deleted
			// together with its Product per the Product rule above.
			config.AddHibernateDeleteInfo<BugReport>()
				.AddDeleteDependence<BugReportMessage>(x => x.RootReport);
			config.AddHibernateDeleteInfo<BugReportMessage>();
			config.AddHibernateDeleteInfo<Telemetry>();

			config.AddHibernateDeleteInfo<UserBase>();

			logger.Info("Ок");
			// Returns the same instance it was given, so the call can be used directly in the
			// OnActivated hook.
			return config;
		}
	}
}
