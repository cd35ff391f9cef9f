/*
 * Edits the base_parameters rows of the hosted insider_client_test database through the parameters
 * view model of the database dialog. The dialog reaches that database through a server row holding
 * the test connection's own credentials. Rows are tagged with a GUID prefix, so the final LIKE
 * query sees only this run's rows.
 */
using System;
using System.Linq;
using Autofac;
using Dapper;
using Insider.ViewModels.Cloud;
using MySqlConnector;
using QS.Project.Domain;
using Xunit;

namespace Insider.Tests.Core
{
	// "Базы → Параметры": base_parameters rows of the hosted database, reached through its server's service login.
	public class DatabaseParametersViewModelTests
	{
		[Fact]
		public void ParametersAreLoadedAddedRenamedAndRemoved()
		{
			var login = new MySqlConnectionStringBuilder(TestSettings.ConnectionString);
			var clientDb = new MySqlConnectionStringBuilder(TestSettings.ConnectionString) { Database = "insider_client_test" };
			// The prefix ends in a dot, so p + "a" and the pattern p + "%" match only this run's
			// names.
			string p = $"test.{Guid.NewGuid():N}.";
			int baseId;
			using(var connection = new MySqlConnection(TestSettings.ConnectionString)) {
				int serverId = connection.ExecuteScalar<int>("INSERT INTO servers (server_address, service_user, service_password) VALUES (@Server, @UserID, @Password); SELECT LAST_INSERT_ID();",
					new { login.Server, login.UserID, login.Password });
				baseId = connection.ExecuteScalar<int>("INSERT INTO bases (real_name, server_id) VALUES ('insider_client_test', @serverId); SELECT LAST_INSERT_ID();", new { serverId });
			}
			using var client = new MySqlConnection(clientDb.ConnectionString);
			client.Execute("INSERT INTO base_parameters (name, str_value) VALUES (@a, '1'), (@b, '2')", new { a = p + "a", b = p + "b" });

			using var container = TestContainer.Build();
			using var scope = container.BeginLifetimeScope();
			// Resolved in a plain lifetime scope without Pages, since nothing here navigates.
			var parameters = scope.Resolve<DatabaseViewModel>(new TypedParameter(typeof(IEntityUoWBuilder), EntityUoWBuilder.ForOpen(baseId)))
				.DatabaseParametersViewModel;
			parameters.LoadIfNeeded();
			var a = parameters.Parameters.Single(x => x.Name == p + "a");
			Assert.Equal("1", a.Value);

			parameters.Add();
			// Apply throws while the new row has no name, and throws again when it takes the
			// existing name p + "b".
			Assert.Throws<InvalidOperationException>(parameters.Apply);
			parameters.SelectedParameter.Name = p + "b";
			Assert.Throws<InvalidOperationException>(parameters.Apply);
			parameters.SelectedParameter.Name = p + "d";
			parameters.SelectedParameter.Value = "4";
			// Renaming row a to c, adding d and removing b are all written by the single Apply
			// below.
			a.Name = p + "c";
			parameters.SelectedParameter = parameters.Parameters.Single(x => x.Name == p + "b");
			parameters.Remove();
			parameters.Apply();

			// After Apply, a is renamed to c and keeps value 1, the new d holds 4, and b is gone.
			var rows = client.Query<(string, string)>("SELECT name, str_value FROM base_parameters WHERE name LIKE @like ORDER BY name", new { like = p + "%" });
			Assert.Equal(new[] { (p + "c", "1"), (p + "d", "4") }, rows);
		}
	}
}
