/*
 * Main application window: it sets the window title from the application info and the database
 * name, and colours the title bar from palette brushes. On Linux it replaces the native
 * decorations with a custom title bar, whose handlers move, maximize, minimize and close the
 * window. At construction a dictionary is filled that maps each navigation menu item to an action.
 * Invoking an item looks up its action and runs it, which mostly opens a journal view model
 * through the navigation manager. When the window is closing, every open page is asked to close.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autofac;
using FluentAvalonia.UI.Controls;
using FluentAvalonia.UI.Windowing;
using Avalonia;
using Avalonia.Collections;
using Avalonia.Controls;
using Avalonia.Controls.Documents;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using Avalonia.Styling;
using QS.Dialog;
using QS.Navigation;
using QS.Project.DB;
using QS.Project.Versioning;
using QS.Project.Versioning.ViewModels;
using QS.Utilities.Processes;
using QS.Utilities.Text;
using Insider.Journal.ViewModels.Bug;

namespace Insider
{
	public partial class MainWindow : FAAppWindow
	{
		private const string DocumentationUrl = "https://docs.example";
		/// <summary>
		/// Stays null when the parameterless constructor is used, so in that case no menu actions
		/// are registered and no close handler is attached.
		/// </summary>
		readonly AvaloniaNavigationManager navigationManager;
		/// <summary>
		/// Filled once by RegMenuItemActions; Add throws on a duplicate key, so each menu item may
		/// be registered only once.
		/// </summary>
		readonly Dictionary<FANavigationViewItem, Action> menuItems = new();

		/// <summary>
		/// Builds the window without navigation, so clicking a menu item does nothing and closing
		/// is never vetoed by pages.
		/// </summary>
		public MainWindow (){
			InitializeComponent();
			ConfigureWindowChrome();
			ConfigureTitleBar();
		}

		public MainWindow(AvaloniaNavigationManager navigationManager, IApplicationInfo applicationInfo, IDatabaseConnectionSettings databaseConnectionSettings, string baseTitle)
		{
			if(navigationManager is null)
			{
				throw new ArgumentNullException(nameof(navigationManager));
			}

			this.navigationManager = navigationManager;
			// Must run before the configuration calls and the DataContext assignment, because they
			// use controls and the title bar that it creates.
			InitializeComponent();
			ConfigureWindowChrome();
			ConfigureTitleBar();
			navigationManagerView.DataContext = navigationManager;

			// If either argument is null, the title set in markup is kept.
			if(applicationInfo is not null && databaseConnectionSettings is not null) {
				var name = applicationInfo.ProductTitle;
				var version = VersionHelper.VersionToShortString (applicationInfo.Version);
				// A non-null baseTitle wins over the configured database name; with baseTitle null
				// and DatabaseName "main", the title ends in "(БД: main)".
				var db = baseTitle ?? databaseConnectionSettings.DatabaseName;
				Title = $"{name} {version} (БД: {db})";
			}

			// Needs navigationManager to be assigned already, because it throws otherwise.
			RegMenuItemActions();
			Closing += MainWindow_Closing;
		}

		private void ConfigureWindowChrome()
		{
			// Only on Linux are the native decorations reduced to a border and the custom title
			// bar shown; on other systems both stay as set in markup.
			if(!OperatingSystem.IsLinux())
			{
				return;
			}

			WindowDecorations = WindowDecorations.BorderOnly;
			customTitleBar.IsVisible = true;
		}

		private void ConfigureTitleBar()
		{
			var titleBar = TitleBar ?? throw new InvalidOperationException("FAAppWindow не создал панель заголовка.");
			// Each lookup throws if its resource is missing or is not a solid brush, so all five
			// palette keys must be defined.
			var backgroundColor = GetPaletteColor("QsBrushChrome");
			var hoverColor = GetPaletteColor("QsBrushChromeHover");
			var pressedColor = GetPaletteColor("QsBrushChromePressed");
			var foregroundColor = GetPaletteColor("QsBrushChromeText");
			var inactiveForegroundColor = GetPaletteColor("QsBrushChromeTextMuted");

			titleBar.BackgroundColor = backgroundColor;
			titleBar.ForegroundColor = foregroundColor;
			// The inactive background reuses the active one, so when the window loses focus only
			// the text colour changes.
			titleBar.InactiveBackgroundColor = backgroundColor;
			titleBar.InactiveForegroundColor = inactiveForegroundColor;
			titleBar.ButtonBackgroundColor = backgroundColor;
			titleBar.ButtonForegroundColor = foregroundColor;
			titleBar.ButtonHoverBackgroundColor = hoverColor;
			titleBar.ButtonHoverForegroundColor = foregroundColor;
			titleBar.ButtonPressedBackgroundColor = pressedColor;
			titleBar.ButtonPressedForegroundColor = foregroundColor;
			titleBar.ButtonInactiveBackgroundColor = backgroundColor;
			titleBar.ButtonInactiveForegroundColor = inactiveForegroundColor;
		}

		private void OnCustomTitleBarPointerPressed(object? sender, PointerPressedEventArgs e)
		{
			// Right and middle presses are ignored, so they neither drag nor maximize.
			if(!e.GetCurrentPoint(this).Properties.IsLeftButtonPressed)
			{
				return;
			}

			// A double click toggles maximized and returns, so it never starts a move drag.
			if(e.ClickCount == 2)
			{
				ToggleMaximized();
				e.Handled = true;
				return;
			}

			BeginMoveDrag(e);
		}

		private void OnMinimizeButtonClick(object? sender, RoutedEventArgs e)
		{
			WindowState = WindowState.Minimized;
		}

		private void OnMaximizeButtonClick(object? sender, RoutedEventArgs e)
		{
			ToggleMaximized();
		}

		private void OnCloseButtonClick(object? sender, RoutedEventArgs e)
		{
			Close();
		}

		private void ToggleMaximized()
		{
			// Maximized becomes Normal; Normal or Minimized becomes Maximized.
			WindowState = WindowState == WindowState.Maximized
				? WindowState.Normal
				: WindowState.Maximized;
		}

		private Color GetPaletteColor(string resourceKey)
		{
			// TryFindResource searches this window and then its ancestors and the application
			// resources; a brush of another kind, such as a gradient, still leads to the
			// exception.
			if(this.TryFindResource(resourceKey, out var resource) && resource is ISolidColorBrush brush)
			{
				return brush.Color;
			}

			throw new InvalidOperationException($"Ресурс палитры '{resourceKey}' не найден или не является сплошной кистью.");
		}

		private void MainWindow_Closing (object? sender, WindowClosingEventArgs e)
		{
			// Without a navigation manager there are no pages to ask, so the close goes ahead.
			if(navigationManager != null) {
				// ToList takes a snapshot, so pages that are removed while closing do not break
				// the loop.
				foreach(var page in navigationManager.Pages.ToList()) {
					// Each page is asked to close with CloseSource.App, so a page that refuses
					// does not stop the others from being asked; it keeps the window open.
					if(!navigationManager.AskClosePage(page, CloseSource.App))
						e.Cancel = true;
				}
			}
		}

		void RegMenuItemActions()
		{
			var manager = navigationManager ?? throw new InvalidOperationException("Менеджер навигации не инициализирован.");
			menuItems.Add(clientsMenuItem, () => manager.OpenViewModel<Insider.Journal.ViewModels.CRM.ClientJournalViewModel>());
			menuItems.Add(serialNumbersMenuItem, () => manager.OpenViewModel<Insider.Journal.ViewModels.CRM.SerialNumberJournalViewModel>());
			menuItems.Add(productsMenuItem, () => manager.OpenViewModel<Insider.Journal.ViewModels.Production.ProductJournalViewModel>());
			menuItems.Add(productVersionsMenuItem, () => manager.OpenViewModel<Insider.Journal.ViewModels.Production.ProductVersionJournalViewModel>());
			menuItems.Add(errorMenuItem, () => manager.OpenViewModel<BugReportJournalViewModel>());
			// The telemetry item opens no view and shows only an informational message.
			menuItems.Add(telemetryMenuItem, () => new AvaloniaInteractiveMessage().ShowMessage(
				ImportanceLevel.Info,
				"Телеметрия будет переведена на новый интерфейс на базе gRPC, поэтому в этой версии раздел недоступен. Возможно, он будет реализован заново.",
				"Телеметрия"));
			menuItems.Add(sqlServersMenuItem, () => manager.OpenViewModel<Insider.Journal.ViewModels.Cloud.SqlServerJournalViewModel>());
			menuItems.Add(accountsMenuItem, () => manager.OpenViewModel<Insider.Journal.ViewModels.Cloud.AccountJournalViewModel>());
			menuItems.Add(cloudUsersMenuItem, () => manager.OpenViewModel<Insider.Journal.ViewModels.Cloud.CloudUserJournalViewModel>());
			menuItems.Add(databasesMenuItem, () => manager.OpenViewModel<Insider.Journal.ViewModels.Cloud.DatabaseJournalViewModel>());
			menuItems.Add(sessionsMenuItem, () => manager.OpenViewModel<Insider.Journal.ViewModels.Cloud.SessionsJournalViewModel>());
			menuItems.Add(documentationMenuItem, () => OpenHelper.OpenUrl(DocumentationUrl));
			menuItems.Add(changeLogMenuItem, () => manager.OpenViewModel<ChangeLogViewModel>());
		}

		void OnNavViewItemInvoked (object? sender, FANavigationViewItemInvokedEventArgs e)
		{
			// Containers with no registered action are ignored, as is every item when the
			// dictionary is empty.
			if(e.InvokedItemContainer is FANavigationViewItem item && menuItems.TryGetValue(item, out var action)) {
				action();
			}
		}
	}
}
