using Autofac;
using Autofac.Extensions.DependencyInjection;
using BRAVEBEX.Cloud.Client;
using BRAVEBEX.ErrorReporting;
using Insider.Tools.Logo;
using Microsoft.Extensions.DependencyInjection;
using QS.Project.DB;

namespace Insider
{
	public partial class InsiderApp
	{
		/// <summary>
		/// Builds the main container, installs the error handlers, keeps the cloud session alive and
		/// creates the main window titled with <paramref name="baseTitle"/>.
		/// </summary>
		MainWindow CreateMainWindow(string connectionString, string login, string sessionId, string baseTitle)
		{
			mainContainer = BuildMainContainer(connectionString, login, sessionId);
			var errorHandlingService = mainContainer.Resolve<IErrorHandlingService>();
			DispatcherExceptionHandler.Install(errorHandlingService);
			RxAppExceptionHandler.Install(errorHandlingService);
			if(!string.IsNullOrEmpty(sessionId))
				mainContainer.Resolve<AliveCloudClient>().Start();
			return mainContainer.Resolve<MainWindow>(new NamedParameter("baseTitle", baseTitle));
		}

		/// <summary>
		/// The main container as the program runs it; the tests build theirs here too.
		/// </summary>
		public static IContainer BuildMainContainer(string connectionString, string login, string sessionId, System.Action<ContainerBuilder> overrides = null)
		{
			var services = new ServiceCollection();
			services.AddDatabaseSettings(new DatabaseConnectionSettings(connectionString))
				.AddClassConfig(login, sessionId);
			var builder = new ContainerBuilder();
			builder.Populate(services);
			builder.AutofacStartupConfig()
				.AutofacClassConfig()
				.AddInsiderNavigation();
			builder.RegisterType<AvaloniaLogoFilePicker>().As<ILogoFilePicker>();
			overrides?.Invoke(builder);
			return builder.Build();
		}
	}
}
