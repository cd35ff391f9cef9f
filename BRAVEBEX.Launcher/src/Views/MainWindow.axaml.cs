using Avalonia.Controls;
using BRAVEBEX.Launcher.ViewModels.PageViewModels;
using BRAVEBEX.Launcher.Views.Pages;
using BRAVEBEX.Updater;

namespace BRAVEBEX.Launcher.Views
{
	/// <summary>The launcher: page 0 signs in, page 1 chooses a database, page 2 manages them; on opening it checks for updates.</summary>
	public partial class MainWindow : Window
	{
		public MainWindow(LoginVM login, UpdateChecker updates)
		{
			InitializeComponent();
			DataContext = login.Bases;
			loginPage.DataContext = login;
			pages.Items.Add(new BaseManagementView(login.Bases));
			Opened += async (s, e) => await updates.RunAsync();
		}
	}
}
