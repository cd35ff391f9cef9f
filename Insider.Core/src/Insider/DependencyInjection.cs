/*
 * Registers the application's services in two containers. Microsoft.Extensions service-collection
 * extensions set up mapping assemblies, the database connection, the NHibernate configuration, the
 * session factory, the current user and session info. Autofac extensions register error handling,
 * updater modules, connection factories, deletion, validation, view models, repositories and
 * serial-number tools. AutofacClassConfig calls AddViewModels itself and expects a
 * MySqlConnector.MySqlConnectionStringBuilder to be resolvable from the container.
 */
using System.Linq;
using System.Reflection;
using Autofac;
using Autofac.Builder;
using FluentNHibernate.Conventions;
using Insider.Repository.Bug;
using Insider.Repository.Cloud;
using Insider.ViewModels.Bug;
using Insider.ViewModels.Cloud;
using Insider.Tools.Logo;
using Insider.Tools.Serial;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using NHibernate;
using NLog;
using QS.BaseParameters;
using BRAVEBEX.Cloud.Client;
using BRAVEBEX.Cloud.Email.DesktopClient;
using QS.Deletion;
using QS.Deletion.Configuration;
using QS.Dialog;
using QS.Dialog.ViewModels;
using BRAVEBEX.ErrorReporting;
using BRAVEBEX.ErrorReporting.Handlers;
using QS.Extensions.Observable.Collections.List;
using QS.Project;
using QS.Project.Core;
using QS.Project.Domain;
using QS.Project.HibernateMapping;
using QS.Project.Versioning;
using QS.Project.Versioning.ViewModels;
using QS.Project.Services;
using QS.Project.DB;
using QS.Services;
using QS.Serial.Encoding;
using BRAVEBEX.Updater;
using BRAVEBEX.Updater.App;
using QS.Utilities.Numeric;
using QS.Validation;
using QS.ViewModels;

namespace Insider
{
	public static class DependencyInjection
	{
		
		/// <summary>
		/// Mapping is taken from two assemblies: the one holding UserBaseMap and the one holding
		/// the domain entities such as Account. The passed settings object is registered as a
		/// singleton, so every consumer shares that same instance.
		/// </summary>
		public static IServiceCollection AddDatabaseSettings(this IServiceCollection services, IDatabaseConnectionSettings settings)
		{
			return services.AddMappingAssemblies(
					Assembly.GetAssembly(typeof(UserBaseMap)), // admin
					Assembly.GetAssembly(typeof(BRAVEBEX.Inside.Domain.Cloud.Account))) // inside
				.AddDatabaseConnection()
				.AddSingleton(settings)
				.AddDatabaseConnectionString()
				.AddDatabaseInfo()
				.AddSqlConfiguration()
				.AddSingleton<IConvention, ObservableListConvention>()
				.AddNHibernateConfiguration()
				;
		}

		/// <summary>
		/// The login is passed to the user service. The sessionId is fixed in a singleton
		/// SessionInfoProvider for the container's lifetime.
		/// </summary>
		public static IServiceCollection AddClassConfig(this IServiceCollection services, string login, string sessionId)
		{
			return services.AddSessionFactory()
				.AddSingleton<ISessionProvider, DefaultSessionProvider>()
				.AddSingleton<IOrmConfig, DefaultOrmConfig>()
				.AddGuiTrackedUoW()
				.AddEntityChangeWatcher()
				.AddUserService(login)
				.AddSingleton<ISessionInfoProvider>(new SessionInfoProvider(sessionId))
				.AddSingleton<AliveCloudClient>()
				;
		}

		/// <summary>
		/// Registrations without SingleInstance follow the Autofac default, which gives a new
		/// instance on each resolve.
		/// </summary>
		public static ContainerBuilder AutofacStartupConfig(this ContainerBuilder containerBuilder)
		{
			containerBuilder.RegisterType<ApplicationVersionInfo>().As<IApplicationInfo>();
			containerBuilder.RegisterType<ErrorHandlingService>().As<IErrorHandlingService>().SingleInstance();
			containerBuilder.RegisterType<DesktopErrorReporter>().As<IErrorReporter>().SingleInstance();
			containerBuilder.RegisterType<LogService>().As<ILogService>().SingleInstance();
			containerBuilder.Register(c => new ErrorReportingSettings(true, false, true, 300)).As<IErrorReportingSettings>().SingleInstance();
			// Because of SingleInstance, the user returned by the first resolve is kept for the
			// container's lifetime.
			containerBuilder.Register(c => c.Resolve<IUserService>().GetCurrentUser()).As<IUserInfo>().SingleInstance();

			#region Обработчики ошибок

			// All these handlers share the IErrorHandler service. Resolving
			// IEnumerable<IErrorHandler> yields them all in registration order, while resolving a
			// single IErrorHandler yields the last one registered.
			containerBuilder.RegisterType<MySqlExceptionErrorNumberLogger>().As<IErrorHandler>();
			containerBuilder.RegisterType<ConnectionIsLost>().As<IErrorHandler>();
			containerBuilder.RegisterType<GrpcConnectionIsLost>().As<IErrorHandler>();
			containerBuilder.RegisterType<MySqlExceptionAccessDenied>().As<IErrorHandler>();
			containerBuilder.RegisterType<MySqlExceptionNoSpace>().As<IErrorHandler>();
			containerBuilder.RegisterType<MySqlException1055OnlyFullGroupBy>().As<IErrorHandler>();
			containerBuilder.RegisterType<MySqlException1366IncorrectStringValue>().As<IErrorHandler>();
			containerBuilder.RegisterType<NHibernateFlushAfterException>().As<IErrorHandler>();
			containerBuilder.RegisterType<NHibernateStaleObjectStateException>().As<IErrorHandler>();

			#endregion

			containerBuilder.RegisterModule<UpdaterDesktopAutofacModule>();
			containerBuilder.RegisterModule<UpdaterAppAutofacModule>();

			return containerBuilder;
		}

		public static ContainerBuilder AutofacClassConfig(this ContainerBuilder builder)
		{
			builder.RegisterType<DefaultSessionProvider>().As<ISessionProvider>();

			// A new factory is built on each resolve from the current connection string.
			builder.Register(c => new MySqlConnectionFactory(c.Resolve<MySqlConnector.MySqlConnectionStringBuilder>().ConnectionString))
				.As<IConnectionFactory>();

			// Each lifetime scope opens one connection and reuses it within that scope. If the
			// returned type is disposable, Autofac disposes it when the scope ends.
			builder.Register(c => c.Resolve<IConnectionFactory>().OpenConnection()).AsSelf().InstancePerLifetimeScope();

			// The service gets the OpenConnection method rather than an open connection, so as a
			// singleton it can still open connections on demand.
			builder.Register(c => {
				var connectionFactory = c.Resolve<IConnectionFactory>();
				return new ParametersService(connectionFactory.OpenConnection);
			}).AsSelf().SingleInstance();

			builder.Register(c => new PhoneFormatter(PhoneFormat.RussiaOnly)).AsSelf();

			builder.RegisterType<LogoStorage>().AsSelf();

			builder.RegisterType<DesktopEmailSenderClient>().AsSelf();
			builder.RegisterType<EmailTokenManagerClient>().AsSelf();

			builder.RegisterModule(new DeletionAutofacModule());
			builder.RegisterType<DeleteEntityGUIService>().As<IDeleteEntityService>();
			// OnActivated runs ConfigureDeletion on the first activation only, since
			// SingleInstance keeps that configured instance, so the rules are added once.
			builder.RegisterType<DeleteConfiguration>().AsSelf().OnActivated(d => Configure.ConfigureDeletion(d.Instance)).SingleInstance();

			builder.RegisterType<ObjectValidator>().As<IValidator>();

			builder.RegisterType<ChangeLogViewModel>().AsSelf();
			builder.RegisterType<StatusBarViewModel>().AsSelf();

			AddViewModels(builder);

			builder.RegisterType<ModalProgressCreator>().AsSelf();
			builder.RegisterType<ProgressWindowViewModel>().AsSelf();

			// Registration is by name: every type in these assemblies whose name ends with
			// "Repository" is registered under its own type.
			builder.RegisterAssemblyTypes(Assembly.GetAssembly(typeof(BugReportRepository)), Assembly.GetAssembly(typeof(DatabaseRepository)))
			.Where(t => t.Name.EndsWith("Repository"))
			.AsSelf();

			builder.RegisterType<PrivateSNDecoder>().AsSelf();
			builder.RegisterType<SerialNumberEncoder>().AsSelf();
			builder.RegisterType<SerialV1Generator>().AsSelf();
			builder.RegisterType<SerialV2Generator>().AsSelf();
			builder.RegisterType<SerialV3Generator>().AsSelf();

			return builder;
		}

		public static ContainerBuilder AddViewModels(this ContainerBuilder builder)
		{
			// Only ViewModelBase subclasses named "...ViewModel" are registered, and
			// DatabaseLogoViewModel is left out explicitly.
			builder.RegisterAssemblyTypes(Assembly.GetAssembly(typeof(BugReportViewModel)))
			.Where(t => t.IsAssignableTo<ViewModelBase>() && t.Name.EndsWith("ViewModel")
						&& t != typeof(DatabaseLogoViewModel))
			.AsSelf();

			return builder;
		}
	}
}
