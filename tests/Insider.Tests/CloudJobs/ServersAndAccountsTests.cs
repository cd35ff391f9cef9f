/*
 * Exercises the server and account dialogs against the live database, each time finding the saved
 * row through its journal's search. The server test creates a server, edits it from a second scope
 * and deletes it, refreshing the journal after each step. The account test shows that NotifyByDays
 * reaches the entity only while IsNotify is on, and that the column is cleared in the database
 * when IsNotify is turned off.
 */
using System;
using System.Threading.Tasks;
using Autofac;
using BRAVEBEX.Inside.Domain.Cloud;
using BRAVEBEX.Inside.Domain.CRM;
using Dapper;
using Insider.Journal.ViewModels.Cloud;
using Insider.ViewModels.Cloud;
using MySqlConnector;
using QS.Project.Domain;
using QS.Project.Services;
using Xunit;

namespace Insider.Tests.CloudJobs
{
	// "Облако → Серверы" and "Облако → Учетные записи": journals with search, and their dialogs.
	public class ServersAndAccountsTests
	{
		[Fact]
		public async Task ServerIsCreatedFoundEditedAndDeleted()
		{
			using var container = TestContainer.Build();
			string address = "test-" + Guid.NewGuid().ToString("N");
			var pages = new Pages(container);
			var created = pages.Dialog<SqlServerViewModel>(EntityUoWBuilder.ForCreate());
			created.Entity.ServerAddress = address;
			Assert.True(created.Save());

			var journal = pages.Scope.Resolve<SqlServerJournalViewModel>();
			journal.Search.SearchText = address;
			// Searching by the unique address must return exactly this one server.
			Assert.Equal(created.Entity.Id, Assert.Single(await Pages.Load(journal)).Id);

			// The edit is made in a new Pages scope, separate from the journal's scope.
			var edited = new Pages(container).Dialog<SqlServerViewModel>(EntityUoWBuilder.ForOpen(created.Entity.Id));
			edited.Entity.Comment = "правка";
			Assert.True(edited.Save());
			// Refresh re-runs the query, so Load waits for rows that include the edit.
			journal.Refresh();
			Assert.Equal("правка", Assert.Single(await Pages.Load(journal)).Comment);

			// Deletion goes through the container's delete service, not through a dialog.
			Assert.True(container.Resolve<IDeleteEntityService>().DeleteEntity<SqlServer>(created.Entity.Id));
			journal.Refresh();
			Assert.Empty(await Pages.Load(journal));
		}

		[Fact]
		public async Task AccountKeepsItsClientAndNotificationDaysOnlyWhileSwitchedOn()
		{
			using var container = TestContainer.Build();
			string login = "test-" + Guid.NewGuid().ToString("N");
			using var connection = new MySqlConnection(TestSettings.ConnectionString);
			int clientId = connection.ExecuteScalar<int>("INSERT INTO clients (name) VALUES (@login); SELECT LAST_INSERT_ID();", new { login });

			var pages = new Pages(container);
			var vm = pages.Dialog<AccountViewModel>(EntityUoWBuilder.ForCreate());
			vm.Entity.Login = login;
			vm.ClientEntryViewModel.Entity = vm.UoW.GetById<Client>(clientId);
			// Set while IsNotify is still off, this value does not reach the entity.
			vm.NotifyByDays = 10;
			Assert.Null(vm.Entity.NotifyByDays);
			vm.IsNotify = true;
			// Switching IsNotify on gives 30, not the 10 set earlier.
			Assert.Equal(30, vm.NotifyByDays);
			vm.NotifyByDays = 10;
			Assert.True(vm.Save());

			var journal = pages.Scope.Resolve<AccountJournalViewModel>();
			journal.Search.SearchText = login;
			// The journal's Client column shows the client's name, which here equals the login.
			Assert.Equal(login, Assert.Single(await Pages.Load(journal)).Client);

			var reopened = new Pages(container).Dialog<AccountViewModel>(EntityUoWBuilder.ForOpen(vm.Entity.Id));
			Assert.Equal(clientId, reopened.ClientEntryViewModel.Entity.Id);
			Assert.Equal(10, reopened.NotifyByDays);
			reopened.IsNotify = false;
			Assert.True(reopened.Save());
			// Turning notification off and saving stores NULL in notify_by_days.
			Assert.Null(connection.ExecuteScalar<int?>("SELECT notify_by_days FROM accounts WHERE id = @Id", new { vm.Entity.Id }));
		}
	}
}
