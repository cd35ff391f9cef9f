/*
 * Drives the cloud user dialog and journal against MySQL. The first test sets up an account, one
 * of its databases and a row in that database's own users table. It then creates a user, sets its
 * password, grants and removes access, and checks what was stored in both databases. The second
 * test hashes and verifies many passwords in parallel.
 */
using System;
using System.Threading.Tasks;
using Autofac;
using BRAVEBEX.Cloud;
using BRAVEBEX.Inside.Domain.Cloud;
using Dapper;
using Insider.Journal.ViewModels.Cloud;
using Insider.ViewModels.Cloud;
using MySqlConnector;
using QS.Project.Domain;
using QS.Project.Journal;
using Xunit;

namespace Insider.Tests.CloudJobs
{
	// "Облако → Пользователи сервиса": the journal filtered by account and the user dialog.
	public class CloudUserTests
	{
		[Fact]
		public async Task UserGetsHashedPasswordAndAccessesWhoseAdminFlagReachesTheHostedDatabase()
		{
			using var container = TestContainer.Build();
			// The login is unique to this run, so the account-filtered journal at the end can
			// expect exactly one user.
			string login = "test-" + Guid.NewGuid().ToString("N");
			using var connection = new MySqlConnection(TestSettings.ConnectionString);
			var ids = Pages.Account(connection, login);
			int baseId = Pages.Database(connection, ids, login);
			using var hosted = new MySqlConnection(Pages.HostedDatabase);
			// The row starts with admin 0, and the check after saving expects 1, so the access's
			// IsAdmin must reach this row.
			hosted.Execute("INSERT INTO users (login, admin) VALUES (UPPER(@login), 0)", new { login });

			var pages = new Pages(container);
			var vm = pages.Dialog<CloudUserViewModel>(EntityUoWBuilder.ForCreate());
			vm.Entity.Login = login;
			vm.Entity.Account = vm.UoW.GetById<Account>(ids.Account);
			vm.Password = "secret";
			vm.SetPasswordCommand.Execute(null);
			// Setting the password clears the typed text, and the stored hash is checked against
			// "secret" further down.
			Assert.Empty(vm.Password);

			// The new user is saved first (the question is answered yes), then the account's databases are offered.
			vm.AddAccess();
			Assert.NotEqual(0, vm.Entity.Id);
			var databases = Assert.IsType<DatabaseJournalViewModel>(pages.Last);
			Assert.Equal(JournalSelectionMode.Multiple, databases.SelectionMode);
			// The journal should list only the database set up above, and activating its one row
			// adds one access.
			databases.RowActivated(Assert.Single(await Pages.Load(databases)));
			var access = Assert.Single(vm.Entity.Accesses);
			Assert.Equal(baseId, access.Database.Id);
			access.IsAdmin = true;
			Assert.True(vm.Save());

			Assert.Equal(1, hosted.ExecuteScalar<int>("SELECT admin FROM users WHERE login = UPPER(@login)", new { login }));
			string hash = connection.ExecuteScalar<string>("SELECT password_hash FROM cloud_users WHERE id = @Id", new { vm.Entity.Id });
			Assert.DoesNotContain("secret", hash);
			Assert.True(Cryptography.VerifyHash("secret", hash));
			// Changing the case of one letter must fail verification.
			Assert.False(Cryptography.VerifyHash("secreT", hash));

			var users = pages.Scope.Resolve<CloudUserJournalViewModel>();
			users.Filter.Account = vm.Entity.Account;
			Assert.Equal(login, Assert.Single(await Pages.Load(users)).Login);

			vm.DeleteAccess(access);
			Assert.True(vm.Save());
			// Deleting a saved access and then saving removes its base_access row.
			Assert.Equal(0, connection.ExecuteScalar<int>("SELECT COUNT(*) FROM base_access WHERE user_id = @Id", new { vm.Entity.Id }));

			// An access added and deleted again before saving is not stored.
			vm.AddAccess();
			databases = Assert.IsType<DatabaseJournalViewModel>(pages.Last);
			databases.RowActivated(Assert.Single(await Pages.Load(databases)));
			vm.DeleteAccess(Assert.Single(vm.Entity.Accesses));
			Assert.Empty(vm.Entity.Accesses);
			Assert.True(vm.Save());
			Assert.Equal(0, connection.ExecuteScalar<int>("SELECT COUNT(*) FROM base_access WHERE user_id = @Id", new { vm.Entity.Id }));
		}

		/// <summary>
		/// Runs 20000 hash-and-verify pairs on the thread pool at once. Each password differs by
		/// its index, so a hash mixed up between threads fails its assertion.
		/// </summary>
		[Fact]
		public void PasswordsHashedOnSeveralThreadsAtOnceStillVerify()
			=> Parallel.For(0, 20000, i => Assert.True(Cryptography.VerifyHash("secret" + i, Cryptography.ComputeHash("secret" + i))));
	}
}
