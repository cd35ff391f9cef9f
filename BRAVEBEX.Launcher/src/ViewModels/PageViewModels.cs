/*
 * View models of the launcher's pages. LoginVM checks the chosen connection and login, then hands
 * a DbLoginService for that server to BaseManagementVM.Open. Open lists the server's databases and
 * moves to page 1, and a MySqlException from that call becomes a message on page 0. Entering a
 * database signs in to it and passes the result to the runner's OnLogin.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using BRAVEBEX.DbManagement;
using BRAVEBEX.Launcher.AppRunner;
using MySqlConnector;
using QS.Commands;
using QS.Configuration;
using QS.DbManagement;
using QS.ViewModels;

namespace BRAVEBEX.Launcher.ViewModels.PageViewModels
{
	/// <summary>Page 0: sign in to a server of the settings.</summary>
	public class LoginVM : ViewModelBase
	{
		public LoginVM(IChangeableConfiguration settings, BaseManagementVM bases)
		{
			Bases = bases;
			// The configuration must be a LauncherSettings, or the cast throws; the list is the
			// settings' own list and is not copied.
			Connections = ((LauncherSettings)settings).Connections;
			selectedConnection = Connections.FirstOrDefault();
			LoginCommand = new DelegateCommand(SignIn);
		}

		/// <summary>Pages 1 and 2, filled by a successful sign-in.</summary>
		public BaseManagementVM Bases { get; }
		public List<LauncherConnection> Connections { get; }

		LauncherConnection selectedConnection;
		public LauncherConnection SelectedConnection { get => selectedConnection; set => SetField(ref selectedConnection, value); }

		string login;
		public string Login { get => login; set => SetField(ref login, value); }

		string password;
		public string Password { get => password; set => SetField(ref password, value); }

		string message;
		public string Message { get => message; set => SetField(ref message, value); }

		public ICommand LoginCommand { get; }

		/// <summary>A refused sign-in stays on this page and says why.</summary>
		void SignIn()
		{
			// An empty password is allowed; only the login and the connection are required.
			if(String.IsNullOrWhiteSpace(Login) || SelectedConnection == null) {
				Message = "Укажите подключение и логин.";
				return;
			}
			try {
				Bases.Open(new DbLoginService(SelectedConnection.Server, SelectedConnection.Port, Login, Password),
					$"{SelectedConnection.Server}:{SelectedConnection.Port}");
				// Reached only when Open did not throw, so the error text from an earlier try
				// disappears on success.
				Message = null;
			}
			catch(MySqlException e) {
				Message = "Не удалось войти: " + e.Message;
			}
		}
	}

	/// <summary>The databases of the signed-in server: page 1 enters one, page 2 manages them; it also keeps the launcher's page.</summary>
	public class BaseManagementVM : ViewModelBase
	{
		readonly InProcessRunner runner;
		DbLoginService server;

		public BaseManagementVM(InProcessRunner runner)
		{
			this.runner = runner;
			ChangePageCommand = new PageCommand(page => Page = page);
			// Enter can run only when a database is selected; the command checks this again each
			// time SelectedDatabase changes.
			EnterCommand = new DelegateCommand(Enter, () => SelectedDatabase != null).CanExecuteChangedWith(this, x => x.SelectedDatabase);
		}

		int page;
		public int Page { get => page; set => SetField(ref page, value); }

		List<DbInfo> databases;
		public List<DbInfo> Databases { get => databases; private set => SetField(ref databases, value); }

		DbInfo selectedDatabase;
		public DbInfo SelectedDatabase { get => selectedDatabase; set => SetField(ref selectedDatabase, value); }

		public ICommand ChangePageCommand { get; }
		public DelegateCommand EnterCommand { get; }

		/// <summary>Signs in to the server (a refusal throws) and shows its databases on page 1.</summary>
		public void Open(DbLoginService server, string address)
		{
			// The database list is read before the server is stored and the page changes, so a
			// refused sign-in leaves the earlier server, list and page as they were.
			Databases = server.GetDatabases().Select(name => new DbInfo { Name = name, Address = address }).ToList();
			this.server = server;
			Page = 1;
		}

		void Enter() => runner.OnLogin?.Invoke(server.LoginToDatabase(SelectedDatabase.Name));

		class PageCommand : ICommand
		{
			readonly Action<int> change;
			public PageCommand(Action<int> change) { this.change = change; }
			public event EventHandler CanExecuteChanged { add { } remove { } }
			public bool CanExecute(object parameter) => true;
			/// <summary>
			/// The page number comes from the command parameter; for example, the string "2"
			/// becomes page 2.
			/// </summary>
			public void Execute(object parameter) => change(Convert.ToInt32(parameter));
		}
	}
}
