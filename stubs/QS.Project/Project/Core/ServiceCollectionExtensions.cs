// Stand-in for QS.Project.Core: IServiceCollection registrations of the database, NHibernate, units of work and user service.
using System.Linq;
using System.Reflection;
using FluentNHibernate.Cfg;
using FluentNHibernate.Cfg.Db;
using FluentNHibernate.Conventions;
using Microsoft.Extensions.DependencyInjection;
using MySqlConnector;
using NHibernate;
using NHibernate.Dialect;
using QS.DomainModel.NotifyChange;
using QS.DomainModel.UoW;
using QS.Project.DB;
using QS.Services;

namespace QS.Project.Core
{
	public class MappingAssemblies
	{
		public MappingAssemblies(Assembly[] assemblies) { Assemblies = assemblies; }
		public Assembly[] Assemblies { get; }
	}

	public static class ServiceCollectionExtensions
	{
		/// <summary>Assemblies whose FluentNHibernate ClassMaps are loaded.</summary>
		public static IServiceCollection AddMappingAssemblies(this IServiceCollection services, params Assembly[] assemblies)
			=> services.AddSingleton(new MappingAssemblies(assemblies));

		/// <summary>IConnectionFactory over the registered MySqlConnectionStringBuilder.</summary>
		public static IServiceCollection AddDatabaseConnection(this IServiceCollection services)
			=> services.AddSingleton<IConnectionFactory>(sp => new MySqlConnectionFactory(sp.GetRequiredService<MySqlConnectionStringBuilder>().ConnectionString));

		/// <summary>MySqlConnectionStringBuilder from the registered IDatabaseConnectionSettings.</summary>
		public static IServiceCollection AddDatabaseConnectionString(this IServiceCollection services)
			=> services.AddSingleton(sp => {
				var s = sp.GetRequiredService<IDatabaseConnectionSettings>();
				return new MySqlConnectionStringBuilder {
					Server = s.ServerName,
					Port = s.Port,
					Database = s.DatabaseName,
					UserID = s.UserName,
					Password = s.Password
				};
			});

		public static IServiceCollection AddDatabaseInfo(this IServiceCollection services)
			=> services.AddSingleton<IDataBaseInfo>(sp => new DataBaseInfo(sp.GetRequiredService<IDatabaseConnectionSettings>().DatabaseName));

		/// <summary>FluentNHibernate MySQL configuration (MySqlConnector driver).</summary>
		public static IServiceCollection AddSqlConfiguration(this IServiceCollection services)
			=> services.AddSingleton<IPersistenceConfigurer>(sp => MySQLConfiguration.Standard
				.Dialect<MySQL57Dialect>()
				.Driver<MySqlConnectorDriver>()
				.ConnectionString(sp.GetRequiredService<MySqlConnectionStringBuilder>().ConnectionString));

		/// <summary>NHibernate Configuration with the ClassMaps of the mapping assemblies and every registered IConvention.</summary>
		public static IServiceCollection AddNHibernateConfiguration(this IServiceCollection services)
			=> services.AddSingleton(sp => {
				var conventions = sp.GetServices<IConvention>().ToArray();
				return Fluently.Configure()
					.Database(sp.GetRequiredService<IPersistenceConfigurer>())
					.Mappings(m => {
						foreach(var assembly in sp.GetRequiredService<MappingAssemblies>().Assemblies)
							m.FluentMappings.AddFromAssembly(assembly).Conventions.Add(conventions);
					})
					.BuildConfiguration();
			});

		public static IServiceCollection AddSessionFactory(this IServiceCollection services)
			=> services.AddSingleton(sp => sp.GetRequiredService<NHibernate.Cfg.Configuration>().BuildSessionFactory());

		/// <summary>IUnitOfWorkFactory (singleton) and IUnitOfWork, one per lifetime scope.</summary>
		public static IServiceCollection AddGuiTrackedUoW(this IServiceCollection services)
			=> services.AddSingleton<IUnitOfWorkFactory, UnitOfWorkFactory>()
				.AddScoped(sp => sp.GetRequiredService<IUnitOfWorkFactory>().Create());

		public static IServiceCollection AddEntityChangeWatcher(this IServiceCollection services)
			=> services.AddSingleton<IEntityChangeWatcher, EntityChangeWatcher>();

		public static IServiceCollection AddUserService(this IServiceCollection services, string login)
			=> services.AddSingleton<IUserService>(sp => new UserService(sp.GetRequiredService<ISessionFactory>(), login));
	}
}
