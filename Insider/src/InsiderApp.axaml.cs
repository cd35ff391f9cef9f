/*
 * Starts the Avalonia desktop app in one of two ways. When connection details come through the
 * constructor, it opens the main window directly. Otherwise it first shows a launcher and waits
 * for a login. For the login, a background task chains onto InProcessRunner.OnLogin, blocks until
 * the login arrives, then posts back to the UI thread to build and show the main window and close
 * the launcher. The lifetime scope in mainContainer is disposed on application exit. Startup
 * exceptions are logged and shown, and the app shuts down with exit code 1.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Autofac;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Data.Core;
using Avalonia.Data.Core.Plugins;
using Avalonia.Markup.Xaml;
using Avalonia.Threading;
using Microsoft.Extensions.DependencyInjection;
using NLog;
using QS.Dialog;
using BRAVEBEX.ErrorReporting;
using BRAVEBEX.Launcher.AppRunner;
using BRAVEBEX.Launcher.Views;
using QS.Project;
using QS.Project.Converters;
using QS.Project.Versioning.ViewModels;
namespace Insider
{
	public partial class InsiderApp : Application
	{
		private static Logger logger = LogManager.GetCurrentClassLogger();

		private readonly CrashReporting crashReporting;

		private readonly string connectionString;

		private readonly string login;

		private readonly string sessionId;

		private readonly string baseTitle;

		private ILifetimeScope mainContainer;

		/// <summary>
		/// All connection data stays null here, so startup always takes the launcher path.
		/// </summary>
		public InsiderApp()
			: this(null, null, null, null, null) {
		}

		/// <summary>
		/// A null or empty connectionString selects the launcher path; the other values are used
		/// only when the main window is opened directly.
		/// </summary>
		public InsiderApp(CrashReporting crashReporting, string connectionString, string login, string sessionId, string baseTitle) {
			this.crashReporting = crashReporting;
			this.connectionString = connectionString;
			this.login = login;
			this.sessionId = sessionId;
			this.baseTitle = baseTitle;
		}

		public override void Initialize() {
			AvaloniaXamlLoader.Load(this);
		}

		public override void OnFrameworkInitializationCompleted() {
			// In the designer, none of the startup logic runs, so no windows or handlers are
			// created.
			if (Design.IsDesignMode) {
				base.OnFrameworkInitializationCompleted();
				return;
			}
			logger.Info(">>> OnFrameworkInitializationCompleted начало");
			DispatcherExceptionHandler.Install(null);
			RxAppExceptionHandler.Install(null);
			try {
				if (ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop) {
					logger.Info($">>> Desktop lifetime получен. ShutdownMode: {desktop.ShutdownMode}");
					desktop.ShutdownRequested += (s, e) => {
						logger.Info(">>> ShutdownRequested! Reason: " + e);
					};
					desktop.Exit += (s, e) => {
						logger.Info($">>> Exit! ApplicationExitCode: {e.ApplicationExitCode}");
						// Nulling the field after disposal makes a repeated Exit harmless.
						mainContainer?.Dispose();
						mainContainer = null;
					};
					bool needLauncher = string.IsNullOrEmpty(connectionString);
					logger.Info($">>> needLauncher: {needLauncher}");
					if (needLauncher) {
						logger.Info(">>> Нужен лаунчер. Показываем окно лаунчера.");
						// While the launcher is up, closing it must not end the process by itself,
						// because the main window takes over from it. Shutdown then has to be
						// explicit until the mode is switched back; the launcher's Closed handler
						// issues it when no main window took over.
						desktop.ShutdownMode = ShutdownMode.OnExplicitShutdown;
						logger.Info($">>> ShutdownMode изменён на: {desktop.ShutdownMode}");
						BRAVEBEX.Launcher.Views.MainWindow launcherWindow = Program.startupServiceProvider.GetRequiredService<BRAVEBEX.Launcher.Views.MainWindow>();
						logger.Info(">>> Лаунчер получен из DI");
						desktop.MainWindow = launcherWindow;
						// The login path replaces desktop.MainWindow before it closes the
						// launcher, so on that close this check fails and no shutdown happens.
						launcherWindow.Closed += (s, e) => {
							logger.Info(">>> Лаунчер закрылся!");
							// Closed without a login (or the main window failed): nothing else is
							// shown, so the program ends.
							if (desktop.MainWindow == launcherWindow)
								desktop.Shutdown();
						};
						launcherWindow.Show();
						logger.Info($">>> Лаунчер показан. IsVisible: {launcherWindow.IsVisible}");
						// The wait runs off the UI thread so the launcher stays responsive while
						// it blocks.
						Task.Run(() => {
							logger.Info(">>> Фоновый поток запущен, ждём логина...");
							string resultConnectionString = null;
							string resultLogin = null;
							string resultSessionId = null;
							string resultBaseTitle = null;
							InProcessRunner inProcessRunner = Program.startupServiceProvider.GetRequiredService<InProcessRunner>();
							ManualResetEventSlim loginReceived = new ManualResetEventSlim(initialState: false);
							// The previous callback is kept and invoked first, so the launcher's
							// own login handling still runs before the values are captured.
							Action<QS.DbManagement.Responces.LoginToDatabaseResponse> originalCallback = inProcessRunner.OnLogin;
							inProcessRunner.OnLogin = response => {
								logger.Info(">>> OnLogin callback вызван!");
								originalCallback?.Invoke(response);
								resultConnectionString = response.ConnectionString;
								resultLogin = response.Login;
								resultSessionId = response.Parameters["SessionId"];
								resultBaseTitle = response.Parameters["BaseTitle"];
								logger.Info(">>> Получены данные подключения: DB=" + resultBaseTitle + ", Login=" + resultLogin);
								loginReceived.Set();
							};
							logger.Info(">>> Ожидание события логина...");
							// There is no timeout: if no login ever arrives, this pool thread
							// waits until the process ends. Set and Wait also make the captured
							// strings visible to the code that runs after the wait.
							loginReceived.Wait();
							logger.Info(">>> Событие логина получено! Переключаемся на UI поток.");
							// Window creation must happen on the UI thread, so the work is posted
							// there.
							Dispatcher.UIThread.Post(() => {
								logger.Info(">>> В UI потоке. Создаём главное окно...");
								MainWindow mainWindow = CreateMainWindow(resultConnectionString, resultLogin, resultSessionId, resultBaseTitle);
								if (mainWindow != null) {
									logger.Info(">>> Главное окно создано успешно");
									mainWindow.Closed += (s, e) => {
										logger.Info(">>> Главное окно закрылось!");
									};
									mainWindow.Opened += (s, e) => {
										logger.Info(">>> Главное окно открылось!");
									};
									logger.Info(">>> Устанавливаем главное окно как MainWindow...");
									desktop.MainWindow = mainWindow;
									// This restores normal behaviour, so closing the main window
									// ends the app.
									desktop.ShutdownMode = ShutdownMode.OnLastWindowClose;
									logger.Info($">>> MainWindow установлено. ShutdownMode: {desktop.ShutdownMode}");
									logger.Info(">>> Показываем главное окно...");
									mainWindow.Show();
									logger.Info($">>> Главное окно показано. IsVisible: {mainWindow.IsVisible}");
									logger.Info(">>> Закрываем лаунчер...");
									// The main window is shown before the launcher is closed.
									// Under OnLastWindowClose, closing the launcher first would
									// leave no open window and end the app.
									launcherWindow.Close();
									logger.Info(">>> Лаунчер закрыт");
								}
								else {
									// The launcher stays open and remains MainWindow, so closing
									// it shuts the program down.
									logger.Error(">>> ОШИБКА: Главное окно не создано!");
								}
							});
						});
					}
					else {
						logger.Info(">>> Запускаем главное окно напрямую (без лаунчера).");
						// ShutdownMode is left unchanged on this path.
						MainWindow window = CreateMainWindow(connectionString, login, sessionId, baseTitle);
						if (window != null) {
							logger.Info(">>> Главное окно создано");
							window.Closed += (s, e) => {
								logger.Info(">>> Главное окно закрылось!");
							};
							// The window is not shown here; the desktop lifetime shows MainWindow
							// when it starts.
							desktop.MainWindow = window;
							logger.Info($">>> MainWindow установлено. ShutdownMode: {desktop.ShutdownMode}");
						}
						else {
							logger.Error(">>> ОШИБКА: Главное окно не создано!");
						}
					}
				}
				else {
					logger.Error(">>> ОШИБКА: Desktop lifetime не получен!");
				}
			}
			catch (Exception ex) {
				logger.Fatal(ex, "Ошибка при запуске приложения.");
				try {
					new AvaloniaInteractiveMessage().ShowMessage(ImportanceLevel.Error, ex.Message, "Ошибка запуска приложения");
				}
				catch (Exception messageException) {
					logger.Error(messageException, "Не удалось показать сообщение об ошибке запуска.");
				}
				// Exit code 1 marks a failed startup.
				if (ApplicationLifetime is IClassicDesktopStyleApplicationLifetime classicLifetime) {
					classicLifetime.Shutdown(1);
				}
			}
			logger.Info(">>> OnFrameworkInitializationCompleted завершён, вызываем base");
			// The base call is reached on every non-design path, including after a startup
			// failure.
			base.OnFrameworkInitializationCompleted();
			logger.Info(">>> OnFrameworkInitializationCompleted полностью завершён");
		}
	}
}
