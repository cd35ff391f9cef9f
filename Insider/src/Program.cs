/*
 * Starts the desktop app in one of two modes, chosen by whether a connection string arrives
 * through process environment variables. With none, the startup container also gets launcher
 * settings, the update channel, navigation and launcher update services, and an in-process
 * launcher handles login. With one, the main Avalonia application starts directly. In both modes
 * crash reporting is subscribed first. The startup service provider is then kept in a static field
 * while Avalonia runs and disposed once the desktop lifetime returns.
 */
using System;
using System.Threading.Tasks;
using Autofac;
using Autofac.Extensions.DependencyInjection;
using Insider.ViewModels;
using Avalonia;
using Avalonia.Controls.ApplicationLifetimes;
using Microsoft.Extensions.DependencyInjection;
using NLog;
using BRAVEBEX.ErrorReporting;
using BRAVEBEX.Launcher;
using BRAVEBEX.Launcher.AppRunner;
using BRAVEBEX.Launcher.Updates;
using QS.Project;
using BRAVEBEX.Updater.App;
using BRAVEBEX.Updater.App.Views;
using QS.Dialog;
using ReactiveUI.Avalonia;
using Avalonia.Fonts.Inter;
using QS.Configuration;
using System.Reflection;
using QS.DbManagement.Responces;

namespace Insider
{
	public partial class Program
	{
		private static Logger logger = LogManager.GetCurrentClassLogger();

		/// <summary>
		/// Assigned inside the using block in Main, so it is null before that point. After the
		/// block ends it still refers to the disposed provider.
		/// </summary>
		static internal IServiceProvider startupServiceProvider = null;

		[STAThread]
		static void Main(string[] args)
		{
			logger.Info("=== Старт приложения ===");

			// Инициализируем обработчик необработанных ошибок 
			var crashReporting = new CrashReporting();
			crashReporting.Subscribe();
			// Background task exceptions are logged and then marked observed, so the scheduler
			// does not escalate them further.
			TaskScheduler.UnobservedTaskException += (_, e) =>
			{
				logger.Error(e.Exception, "Необработанное исключение в фоновой задаче.");
				e.SetObserved();
			};

			var connectionString = System.Environment.GetEnvironmentVariable("QS_CONNECTION_STRING");
			var login = System.Environment.GetEnvironmentVariable("QS_LOGIN");
			var sessionId = System.Environment.GetEnvironmentVariable("QS_SessionId");
			var baseTitle = System.Environment.GetEnvironmentVariable("QS_BaseTitle");

			// Only the presence of the connection string and session id is logged, never their
			// values.
			logger.Info($"Переменные окружения: connectionString={connectionString != null}, login={login}, sessionId={sessionId != null}, baseTitle={baseTitle}");

			//Очищаем переменные 
			System.Environment.SetEnvironmentVariable("QS_CONNECTION_STRING", null, EnvironmentVariableTarget.Process);
			System.Environment.SetEnvironmentVariable("QS_LOGIN", null, EnvironmentVariableTarget.Process);
			System.Environment.SetEnvironmentVariable("QS_SessionId", null, EnvironmentVariableTarget.Process);
			System.Environment.SetEnvironmentVariable("QS_BaseTitle", null, EnvironmentVariableTarget.Process);

			// An empty string counts as absent, so QS_CONNECTION_STRING set to "" still opens the
			// launcher.
			var startLauncher = String.IsNullOrEmpty(connectionString);

			logger.Info($"startLauncher = {startLauncher}");

			logger.Info("Инициализируем startup контейнер...");

			var startupServices = new ServiceCollection();
			ConfigureStartupServices(startupServices, startLauncher);

			var containerBuilder = new ContainerBuilder();

			// Populate copies the Microsoft DI registrations into Autofac before the launcher-only
			// registrations below are added.
			containerBuilder.Populate(startupServices);

			if(startLauncher) {
				// The settings object is built on first resolve from the file name in
				// LauncherOptions and then shared as a single instance.
				containerBuilder.Register(ctx => LoadLauncherSettings(ctx.Resolve<LauncherOptions>()))
					.As<IChangeableConfiguration>()
					.SingleInstance();

				containerBuilder.RegisterType<UpdateChannelService>()
					.As<IUpdateChannelService>()
					.SingleInstance();

				containerBuilder.AddAvaloniaNavigation (typeof (NewVersionView).Assembly);

				containerBuilder.AddLauncherUpdates();
			}

			using(var startupProvider = new AutofacServiceProvider(containerBuilder.Build())) {
				startupServiceProvider = startupProvider;

				logger.Info("Startup контейнер создан");

				if(startLauncher) {
					logger.Info("Параметры подключения не переданы. Запускаем с лаунчером.");
					var launcher = startupServiceProvider.GetRequiredService<InProcessRunner>();
					logger.Info("InProcessRunner получен");

					//Передаем данные из лаунчера
					launcher.OnLogin = (response) => {
						logger.Info($">>> Program.OnLogin callback: получены данные - DB={response.Parameters["BaseTitle"]}, Login={response.Login}");
						login = response.Login;
						sessionId = response.Parameters["SessionId"];
						connectionString = response.ConnectionString;
						baseTitle = response.Parameters["BaseTitle"];
					};

					//and never returns until the 'main' window is closed.
					logger.Info("Запускаем Avalonia приложение...");
					 // StartWithClassicDesktopLifetime blocks until the desktop lifetime ends, so
					 // the provider stays alive for the whole UI run.
					 BuildAvaloniaApp(crashReporting, connectionString, login, sessionId, baseTitle)
						.StartWithClassicDesktopLifetime(args);
					logger.Info("Avalonia приложение завершилось");
				}
				else {
					logger.Info("Параметры подключения переданы. Запускаем основное приложение напрямую.");
					BuildAvaloniaApp(crashReporting,
								connectionString,
								login,
								sessionId,
								baseTitle).StartWithClassicDesktopLifetime(args);
					logger.Info("Avalonia приложение завершилось");
				}

				logger.Info("=== Завершение приложения ===");
			} //using startupServiceProvider
		}

		static IChangeableConfiguration LoadLauncherSettings(LauncherOptions options)
		{
			// Reload runs before the object is returned, so anything resolving
			// IChangeableConfiguration gets already-loaded values.
			var config = new LauncherSettings(options.SettingsJsonFileName);
			config.Reload();
			return config;
		}

		// Avalonia configuration, don't remove; also used by visual designer.
		public static AppBuilder BuildAvaloniaApp()
			=> BuildAvaloniaApp(null, null, null, null, null);

		/// <summary>
		/// Avalonia calls the factory lambda to create InsiderApp with these arguments. The
		/// parameterless overload passes nulls for all of them. Exceptions raised in ReactiveUI
		/// pipelines go to RxAppExceptionHandler.Handler.
		/// </summary>
		public static AppBuilder BuildAvaloniaApp(CrashReporting crashReporting, string connectionString, string login, string sessionId, string baseTitle)
		{
			logger.Info($"BuildAvaloniaApp вызван: connectionString={connectionString != null}, login={login}, sessionId={sessionId != null}, baseTitle={baseTitle}");

			return AppBuilder.Configure(() => new InsiderApp(crashReporting, connectionString, login, sessionId, baseTitle))
				.UsePlatformDetect()
				.WithInterFont()
				.LogToTrace()
				.UseReactiveUI(builder => {
					builder.WithExceptionHandler(RxAppExceptionHandler.Handler);
				});
		}
	}
}
