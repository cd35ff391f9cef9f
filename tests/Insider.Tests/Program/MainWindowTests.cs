/*
 * Runs the real main window headless, with the program's own container, against the test database.
 * Each run signs in as a users row created for that run and replaces only the question dialog with
 * Answers. Run keeps the journals' UiInvoke hook and restores it afterwards. Dispatch performs all
 * setup and the test on the headless dispatcher, then closes the window. Click invokes a menu
 * item's action from the window's private map and drains pending UI jobs, so each test checks the
 * resulting tabs, windows or files synchronously.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Autofac;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Headless;
using Avalonia.Interactivity;
using Avalonia.LogicalTree;
using Avalonia.Media;
using Avalonia.Threading;
using Avalonia.VisualTree;
using BRAVEBEX.ErrorReporting;
using FluentAvalonia.UI.Controls;
using Insider.ViewModels.CRM;
using MySqlConnector;
using QS.Dialog;
using QS.Journal;
using QS.Navigation;
using QS.Navigation.Views;
using QS.Project.Domain;
using QS.Project.Versioning;
using QS.Project.Versioning.ViewModels;
using ReactiveUI.Avalonia;
using Xunit;

namespace Insider.Tests.Program
{
	// The main window on the program's styles and container (InsiderApp.BuildMainContainer), headless, signed in as a
	// users row of its own; only the questions are answered.
	public class MainWindowTests
	{
		/// <summary>
		/// A single headless session is shared by all tests in the class, and every test body is
		/// dispatched onto it.
		/// </summary>
		static readonly HeadlessUnitTestSession session = HeadlessUnitTestSession.StartNew(typeof(MainWindowTests));

		public static AppBuilder BuildAvaloniaApp() => AppBuilder.Configure<InsiderApp>()
			.UseHeadless(new AvaloniaHeadlessPlatformOptions()).UseReactiveUI(_ => { });

		/// <summary>
		/// Counts the questions asked and returns Answer to each, which lets the closing test
		/// refuse first and then accept.
		/// </summary>
		class Answers : IInteractiveService
		{
			public int Questions;
			public bool Answer = true;
			public bool Question(string message, string title = null) { Questions++; return Answer; }
			public void ShowMessage(ImportanceLevel level, string message, string title = null) { }
		}

		readonly Answers answers = new Answers();

		// The navigation manager points the journals' UI hook at the headless dispatcher; the other tests load inline.
		void Run(Action<IContainer, MainWindow, AvaloniaNavigationManager> test)
		{
			var uiInvoke = JournalViewModelBase.UiInvoke;
			try { Dispatch(test); }
			finally { JournalViewModelBase.UiInvoke = uiInvoke; }
		}

		void Dispatch(Action<IContainer, MainWindow, AvaloniaNavigationManager> test) => session.Dispatch(() => {
			// The login is "ui" plus 12 hex digits, which gives each run a users row of its own.
			string login = "ui" + Guid.NewGuid().ToString("N").Substring(0, 12);
			using(var connection = new MySqlConnection(TestSettings.ConnectionString)) {
				connection.Open();
				new MySqlCommand("INSERT INTO users (name, login) VALUES (@login, @login)", connection) { Parameters = { new MySqlParameter("@login", login) } }.ExecuteNonQuery();
			}
			using var container = InsiderApp.BuildMainContainer(TestSettings.ConnectionString, login, Guid.NewGuid().ToString(),
				builder => builder.RegisterInstance(answers).As<IInteractiveService>());
			// The "тест" title passed here appears in the window title as " (БД: тест)".
			var window = container.Resolve<MainWindow>(new NamedParameter("baseTitle", "тест"));
			window.Show();
			// Closed as the program closes it, so the pages stop loading before the container goes.
			try { test(container, window, (AvaloniaNavigationManager)window.FindControl<NavigationManagerView>("navigationManagerView").DataContext); }
			finally { window.Close(); }
		}, CancellationToken.None).GetAwaiter().GetResult();

		// Runs what a click on the menu item runs.
		static void Click(MainWindow window, string item)
		{
			// Menu items are wired through the window's private menuItems map, so invoking the map
			// entry runs exactly what a click runs.
			var actions = (Dictionary<FANavigationViewItem, Action>)typeof(MainWindow).GetField("menuItems", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(window);
			actions[window.FindControl<FANavigationViewItem>(item)]();
			// RunJobs executes work posted to the dispatcher, and UpdateLayout then measures the
			// window so grids and column headers exist for the checks.
			Dispatcher.UIThread.RunJobs();
			window.UpdateLayout();
		}

		[Fact]
		public void MenuOpensEveryJournalAsATabUnderTheTitle() => Run((container, window, manager) => {
			Assert.StartsWith(container.Resolve<IApplicationInfo>().ProductTitle + " ", window.Title);
			Assert.EndsWith(" (БД: тест)", window.Title);
			var journals = new[] { "clients", "serialNumbers", "products", "productVersions", "error", "sqlServers", "accounts", "cloudUsers", "databases", "sessions" };
			foreach(var journal in journals) {
				Click(window, journal + "MenuItem");
				Assert.IsAssignableFrom<IJournalViewModel>(manager.Pages.Last().ViewModel);
				// Earlier tabs stay open but hidden, so the check counts only the one visible
				// grid.
				var grid = window.GetVisualDescendants().OfType<DataGrid>().Single(g => g.IsEffectivelyVisible);
				Assert.NotNull(grid.ItemsSource);
				var headers = grid.GetVisualDescendants().OfType<DataGridColumnHeader>().Where(h => h.Content != null).ToArray();
				Assert.Equal(grid.Columns.Count, headers.Length);
				// A transparent header brush would mean the styles did not apply, so the alpha
				// channel must be non-zero.
				Assert.NotEqual(0, ((ISolidColorBrush)headers[0].Foreground).Color.A);
			}
			// Ten clicks produce ten tabs, so no journal reused or replaced another's page.
			Assert.Equal(journals.Length, manager.Pages.Count);
		});

		[Fact]
		public void TelemetryTellsItIsNotAvailable() => Run((container, window, manager) => {
			string shown = null;
			// The class handler fires for any window that opens, records its text and posts a
			// close. Disposing the subscription removes it after the click.
			using(Window.WindowOpenedEvent.AddClassHandler<Window>((w, e) => {
				shown = string.Join(" ", w.GetLogicalDescendants().OfType<TextBlock>().Select(t => t.Text));
				Dispatcher.UIThread.Post(w.Close);
			}))
				Click(window, "telemetryMenuItem");
			Assert.Contains("Телеметрия будет переведена на новый интерфейс на базе gRPC", shown);
			Assert.Empty(manager.Pages);
		});

		[Fact]
		public void DocumentationOpensItsLinkWithTheDesktopOpener() => Run((container, window, manager) => {
			string folder = Directory.CreateTempSubdirectory().FullName, opened = Path.Combine(folder, "opened"), path = Environment.GetEnvironmentVariable("PATH");
			// The script writes its first argument to a .part file and then renames it, so the
			// polling loop never reads a half-written file.
			File.WriteAllText(Path.Combine(folder, "xdg-open"), $"#!/bin/sh\necho \"$1\" > {opened}.part && mv {opened}.part {opened}\n");
			File.SetUnixFileMode(Path.Combine(folder, "xdg-open"), UnixFileMode.UserRead | UnixFileMode.UserExecute);
			// Prepending the folder makes this script the xdg-open that is found first.
			Environment.SetEnvironmentVariable("PATH", folder + ":" + path);
			try {
				Click(window, "documentationMenuItem");
				for(int i = 0; i < 100 && !File.Exists(opened); i++)
					Thread.Sleep(100);
				Assert.StartsWith("https://", File.ReadAllText(opened));
			}
			finally {
				Environment.SetEnvironmentVariable("PATH", path);
				Directory.Delete(folder, true);
			}
		});

		[Fact]
		public void UnexpectedErrorShowsReportAndSendFilesIt() => Run((container, window, manager) => {
			string marker = Guid.NewGuid().ToString("N");
			ErrorReportWindow report = null;
			using(Window.WindowOpenedEvent.AddClassHandler<ErrorReportWindow>((w, e) => report = w)) {
				// What the program's dispatcher hook does with an exception nobody caught.
				container.Resolve<IErrorHandlingService>().Report(new InvalidOperationException("Непредвиденная " + marker));
				Dispatcher.UIThread.RunJobs();
			}
			((ErrorReportViewModel)report.DataContext).Description = "Send " + marker;
			report.GetLogicalDescendants().OfType<Button>().Single(b => (string)b.Content == "Отправить").RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
			Assert.False(report.IsVisible);
			// The error report is appended to error-reports.jsonl, and the marker in
			// userDescription identifies this test's line.
			Assert.Contains(File.ReadAllLines(Path.Combine(TestSettings.CloudDataFolder, "error-reports.jsonl")), l => l.Contains($"\"userDescription\":\"Send {marker}\""));
		});

		[Fact]
		public void ClosingAsksEachPageAndClosesTheWindowUnlessOneRefuses() => Run((container, window, manager) => {
			Click(window, "clientsMenuItem");
			// A new client dialog with a changed name makes closing the window ask about unsaved
			// changes.
			manager.OpenViewModel<ClientViewModel, IEntityUoWBuilder>(null, EntityUoWBuilder.ForCreate()).ViewModel.Entity.Name = "Закрытие " + Guid.NewGuid();
			bool closed = false;
			window.Closed += (s, e) => closed = true;
			// "Нет" to losing the changes keeps the window and that page open.
			answers.Answer = false;
			window.Close();
			Assert.False(closed);
			// After the refusal, the journal page is closed and only the changed client dialog
			// remains.
			Assert.IsType<ClientViewModel>(Assert.Single(manager.Pages).ViewModel);
			answers.Answer = true;
			window.Close();
			// Two questions are asked over the two close attempts, and the second, accepted
			// attempt closes every page and the window.
			Assert.Equal(2, answers.Questions);
			Assert.Empty(manager.Pages);
			Assert.True(closed);
		});
	}

	/// <summary>
	/// Resolves the change log view model from the test container and expects its text to open with
	/// the "# Insider" heading.
	/// </summary>
	public class ChangeLogTests
	{
		[Fact]
		public void ChangeLogShowsTheChangesShippedBesideTheProgram()
		{
			using var container = TestContainer.Build();
			Assert.StartsWith("# Insider", container.Resolve<ChangeLogViewModel>().Text);
		}
	}
}
