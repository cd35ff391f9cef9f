/*
 * Saves an account with a cloud user, a database with one access, and a session, all in one unit
 * of work. It then deletes the account through the delete service and checks the result with plain
 * SQL. The summed COUNT must be zero for the account, user, database and access rows, while the
 * session row survives.
 */
using System;
using Autofac;
using BRAVEBEX.Inside.Domain.Cloud;
using Dapper;
using MySqlConnector;
using QS.DomainModel.UoW;
using QS.Project.Services;
using Xunit;

namespace Insider.Tests.Core
{
	// "Удалить" on an account, with the rules of Configure.ConfigureDeletion.
	public class DeletionTests
	{
		[Fact]
		public void AccountGoesWithItsUsersAndDatabasesWhileItsSessionsStayUnlinked()
		{
			using var container = TestContainer.Build();
			string name = "test-" + Guid.NewGuid().ToString("N");
			var account = new Account { Login = name };
			var user = new CloudUser { Login = name, Account = account };
			var database = new Database { RealName = name, Account = account };
			// The access is reachable only through database.Accesses; no separate Save is called
			// for it.
			database.Accesses.Add(new BaseAccess { Database = database, User = user });
			var session = new CloudSession { SessionId = name, Account = account, User = user, Database = database, StartTime = DateTime.Now, EndTime = DateTime.Now };
			// Saved in dependency order: the account first, then the user and database that point
			// to it, then the session that points to all three.
			using(var uow = container.Resolve<IUnitOfWorkFactory>().Create()) {
				uow.Save(account);
				uow.Save(user);
				uow.Save(database);
				uow.Save(session);
				uow.Commit();
			}

			Assert.True(container.Resolve<IDeleteEntityService>().DeleteEntity<Account>(account.Id));

			using var connection = new MySqlConnection(TestSettings.ConnectionString);
			var ids = new { account = account.Id, user = user.Id, database = database.Id, session = session.Id };
			Assert.Equal(0, connection.ExecuteScalar<int>(
				"SELECT (SELECT COUNT(*) FROM accounts WHERE id = @account) + (SELECT COUNT(*) FROM cloud_users WHERE id = @user)"
				+ " + (SELECT COUNT(*) FROM bases WHERE id = @database) + (SELECT COUNT(*) FROM base_access WHERE base_id = @database)", ids));
			var links = connection.QuerySingle<(int?, int?, int?)>("SELECT account_id, user_id, base_id FROM cloud_sessions WHERE id = @session", ids);
			// The default of the tuple is (null, null, null), so all three links must be cleared.
			Assert.Equal(default((int?, int?, int?)), links);
		}
	}
}
