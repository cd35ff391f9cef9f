/*
 * Drives the database dialog end to end against the live MySQL database, the second hosted
 * database insider_client_test, and a logo store whose objects the test counts as files under
 * INSIDER_CLOUD_DATA/s3. Build writes the logo storage settings before the container is created.
 * The first test then fills a new database through its entry view models, reads the GUID from the
 * hosted database, adds one access through the user journal, keeps one of two tokens, picks a logo
 * and saves. It then reopens the record, checks the stored logo bytes, and clears both the access
 * and the logo. The theory checks that a wrong extension or an oversize file leaves no logo.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Autofac;
using BRAVEBEX.Inside.Domain.Cloud;
using BRAVEBEX.Inside.Domain.Production;
using Dapper;
using Insider.Journal.ViewModels.Cloud;
using Insider.Tools.Logo;
using Insider.ViewModels.Cloud;
using MySqlConnector;
using QS.Project.Domain;
using Xunit;

namespace Insider.Tests.CloudJobs
{
	// "Облако → Базы данных": the database dialog with its entries, hosted GUID, accesses, API tokens and logo (S3 stand-in).
	public class DatabaseTests
	{
		/// <summary>
		/// The settings rows are written before the container is built; the URL comes from
		/// INSIDER_CLOUD_S3_URL, so it goes in as NULL if that variable is unset.
		/// </summary>
		static IContainer Build()
		{
			// The logo storage reads the S3 stand-in's settings from the Insider database's base_parameters.
			using(var connection = new MySqlConnection(TestSettings.ConnectionString))
				connection.Execute("REPLACE INTO base_parameters (name, str_value) VALUES ('S3ServiceUrl', @url), ('S3LogoBucket', 'logos'), ('S3AccessKey', 'insider'), ('S3SecretKey', 'insider')",
					new { url = Environment.GetEnvironmentVariable("INSIDER_CLOUD_S3_URL") });
			return TestContainer.Build();
		}

		[Fact]
		public async Task DatabaseIsFilledFromItsEntriesHostedGuidAccessesTokensAndLogo()
		{
			using var container = Build();
			// A fresh GUID suffix keeps each run's rows apart, since the test never deletes the
			// account, server, product or cloud user it inserts.
			string name = "test-" + Guid.NewGuid().ToString("N");
			using var connection = new MySqlConnection(TestSettings.ConnectionString);
			// Account inserts a server whose service login is the test connection's own
			// credentials, so the dialog can reach the hosted database through it.
			var ids = Pages.Account(connection, name);
			// This cloud user, tied to the account, is the one row the user journal is expected to
			// list for Assert.Single below.
			connection.Execute("INSERT INTO cloud_users (login, account_id) VALUES (@name, @Account)", new { name, ids.Account });
			int productId = connection.ExecuteScalar<int>("INSERT INTO products (name) VALUES (@name); SELECT LAST_INSERT_ID();", new { name });
			var guid = Guid.NewGuid();
			// The GUID is written into the hosted database itself, so GetGuidFromBase has to read
			// it from there through the server chosen below.
			using(var hosted = new MySqlConnection(Pages.HostedDatabase))
				hosted.Execute("REPLACE INTO base_parameters (name, str_value) VALUES ('BaseGuid', @guid)", new { guid = guid.ToString() });
			string png = Path.Combine(Path.GetTempPath(), name + ".png");
			// Writes a fixed base64 image payload; the same bytes are compared with what the
			// storage returns after saving and what the dialog previews after reopening.
			File.WriteAllBytes(png, Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8z8DwHwAFBQIAX8jx0gAAAABJRU5ErkJggg=="));

			// PickedFile makes the dialog's file picker answer this path when ChooseCommand runs.
			var pages = new Pages(container) { PickedFile = png };
			var vm = pages.Dialog<DatabaseViewModel>(EntityUoWBuilder.ForCreate());
			vm.AccountEntryViewModel.Entity = vm.UoW.GetById<Account>(ids.Account);
			vm.ServerEntryViewModel.Entity = vm.UoW.GetById<SqlServer>(ids.Server);
			vm.ProductEntryViewModel.Entity = vm.UoW.GetById<Product>(productId);
			// RealName must name the hosted database that received the GUID above.
			vm.Entity.RealName = "insider_client_test";
			vm.GetGuidFromBase();
			Assert.Equal(guid, vm.Entity.BaseGuid);

			vm.DatabaseAccessViewModel.AddUser();
			// AddUser navigates to the user journal; Pages records it as Last instead of
			// displaying it.
			var users = Assert.IsType<CloudUserJournalViewModel>(pages.Last);
			// Activating the single row is what adds the access to the dialog.
			users.RowActivated(Assert.Single(await Pages.Load(users)));
			vm.DatabaseTokensViewModel.CreateToken();
			// This is the token that was selected after the first CreateToken. The check against
			// api_tokens below expects it to be the only token left after the second one is
			// created and deleted.
			string kept = vm.DatabaseTokensViewModel.SelectedToken.Token;
			vm.DatabaseTokensViewModel.CreateToken();
			vm.DatabaseTokensViewModel.DeleteToken();
			vm.DatabaseLogoViewModel.ChooseCommand.Execute(null);
			// A parameter without a name refuses the save before the logo is uploaded.
			vm.DatabaseParametersViewModel.LoadIfNeeded();
			vm.DatabaseParametersViewModel.Add();
			string s3 = Path.Combine(Environment.GetEnvironmentVariable("INSIDER_CLOUD_DATA"), "s3");
			// Counts the files under the data folder's s3 directory, or 0 if the directory does
			// not exist yet, to show whether an upload happened.
			int objects() => Directory.Exists(s3) ? Directory.GetFiles(s3, "*", SearchOption.AllDirectories).Length : 0;
			int before = objects();
			// The failed save must leave the file count unchanged, so the logo is not uploaded
			// before validation passes.
			Assert.False(vm.Save());
			Assert.Equal(before, objects());
			// Removing the unnamed parameter lets the second save go through.
			vm.DatabaseParametersViewModel.Remove();
			Assert.True(vm.Save());

			// Reads the row back with the test's own connection, outside the dialog's unit of
			// work.
			var stored = connection.QuerySingle<(Guid, string, int)>("SELECT base_guid, logo_id, product_id FROM bases WHERE id = @Id", new { vm.Entity.Id });
			Assert.Equal((guid, vm.Entity.LogoId, productId), stored);
			Assert.Equal(new[] { kept }, connection.Query<string>("SELECT token FROM api_tokens WHERE base_id = @Id", new { vm.Entity.Id }));
			var storage = container.Resolve<LogoStorage>();
			// Item2 is logo_id; the downloaded object must equal the bytes written above.
			Assert.Equal(File.ReadAllBytes(png), await storage.DownloadAsync(stored.Item2));

			// A new Pages starts a separate lifetime scope for the reopened dialog.
			var reopened = new Pages(container).Dialog<DatabaseViewModel>(EntityUoWBuilder.ForOpen(vm.Entity.Id));
			reopened.DatabaseLogoViewModel.LoadCommand.Execute(null);
			// LoadCommand fills Preview without blocking; the loop polls up to 100 times at 50 ms,
			// about five seconds, before the assert.
			for(int i = 0; i < 100 && reopened.DatabaseLogoViewModel.Preview == null; i++)
				await Task.Delay(50);
			Assert.Equal(File.ReadAllBytes(png), reopened.DatabaseLogoViewModel.Preview);
			reopened.DatabaseAccessViewModel.SelectedAccess = reopened.Entity.Accesses.Single();
			reopened.DatabaseAccessViewModel.RemoveUserCommand.Execute(null);
			reopened.DatabaseLogoViewModel.RemoveCommand.Execute(null);
			Assert.True(reopened.Save());

			// After the removal is saved, downloading the old logo id returns null.
			Assert.Null(await storage.DownloadAsync(stored.Item2));
			Assert.Equal(0, connection.ExecuteScalar<int>("SELECT COUNT(*) FROM base_access WHERE base_id = @Id", new { vm.Entity.Id }));
			Assert.Null(connection.ExecuteScalar<string>("SELECT logo_id FROM bases WHERE id = @Id", new { vm.Entity.Id }));
			File.Delete(png);
		}

		/// <summary>
		/// Two refusals: a .gif of 100 bytes, and a .png of 2 * 1024 * 1024 + 1 = 2097153 bytes,
		/// one byte over 2 MiB.
		/// </summary>
		[Theory]
		[InlineData(".gif", 100)]
		[InlineData(".png", 2 * 1024 * 1024 + 1)]
		public void LogoOfAnotherTypeOrOverTwoMegabytesIsRefused(string extension, int size)
		{
			// This test does not go through Build, so no storage settings are written here.
			using var container = TestContainer.Build();
			string file = Path.Combine(Path.GetTempPath(), "test-" + Guid.NewGuid().ToString("N") + extension);
			File.WriteAllBytes(file, new byte[size]);
			var vm = new Pages(container) { PickedFile = file }.Dialog<DatabaseViewModel>(EntityUoWBuilder.ForCreate());
			vm.DatabaseLogoViewModel.ChooseCommand.Execute(null);
			File.Delete(file);
			Assert.Null(vm.DatabaseLogoViewModel.Preview);
			Assert.False(vm.DatabaseLogoViewModel.HasLogo);
		}
	}
}
