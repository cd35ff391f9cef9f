/*
 * Drives the launcher's sign-in against a live MariaDB server named by the test connection string.
 * Each test gets a LoginVM over a BaseManagementVM, an InProcessRunner that captures what "Войти"
 * hands to the program, and settings in a fresh temporary file holding that single server. A
 * successful sign-in moves the list to page 1, and entering yields a response whose connection
 * string opens the chosen database. A refused sign-in keeps page 0 and sets a message.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BRAVEBEX.Launcher;
using BRAVEBEX.Launcher.AppRunner;
using BRAVEBEX.Launcher.ViewModels.PageViewModels;
using MySqlConnector;
using QS.DbManagement.Responces;
using Xunit;

namespace Insider.Tests.Launcher
{
	// The launcher signs in to the MariaDB server of its settings, lists its databases and "Войти" hands the chosen one to the program.
	public class LauncherSignInTests
	{
		readonly MySqlConnectionStringBuilder db = new MySqlConnectionStringBuilder(TestSettings.ConnectionString);
		readonly InProcessRunner runner = new InProcessRunner();
		readonly BaseManagementVM bases;
		readonly LoginVM login;

		public LauncherSignInTests()
		{
			// xUnit builds a new instance for each test, and the random file name keeps one test's
			// saved settings from leaking into another.
			var settings = new LauncherSettings(Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json")) {
				Connections = new List<LauncherConnection> { new LauncherConnection { Name = "test", Server = db.Server, Port = db.Port } }
			};
			bases = new BaseManagementVM(runner);
			login = new LoginVM(settings, bases) { Login = db.UserID, Password = db.Password };
		}

		[Fact]
		public void SignInListsDatabasesAndEnterHandsTheChosenOne()
		{
			LoginToDatabaseResponse answer = null;
			// The runner calls this when entering succeeds, so a null answer means nothing was
			// handed over.
			runner.OnLogin = r => answer = r;

			login.LoginCommand.Execute(null);
			Assert.Equal(1, bases.Page);
			Assert.DoesNotContain(bases.Databases, d => d.Name == "information_schema");
			bases.SelectedDatabase = bases.Databases.Single(d => d.Name == db.Database);
			bases.EnterCommand.Execute(null);

			Assert.Equal(db.UserID, answer.Login);
			Assert.Equal(db.Database, answer.Parameters["BaseTitle"]);
			Assert.False(String.IsNullOrEmpty(answer.Parameters["SessionId"]));
			using var connection = new MySqlConnection(answer.ConnectionString);
			connection.Open();
			Assert.Equal(db.Database, connection.Database);
		}

		[Fact]
		public void WrongPasswordStaysAndSaysSo()
		{
			login.Password = db.Password + "-wrong";
			login.LoginCommand.Execute(null);
			// Page 0 is the sign-in form, and a null database list shows that no listing was
			// attempted.
			Assert.Equal(0, bases.Page);
			Assert.Null(bases.Databases);
			Assert.NotNull(login.Message);
		}

		[Fact]
		public void EmptyLoginStaysAndSaysSo()
		{
			login.Login = "";
			login.LoginCommand.Execute(null);
			Assert.Equal(0, bases.Page);
			Assert.NotNull(login.Message);
		}
	}
}
