/*
 * Seeds one account, two databases, a user and three sessions directly in SQL, then drives the
 * sessions journal through its filter. Start and end times are set relative to NOW(), so the
 * expected order does not depend on when the test runs.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Autofac;
using BRAVEBEX.Inside.Domain.Cloud;
using Dapper;
using Insider.Journal.ViewModels.Cloud;
using MySqlConnector;
using Xunit;

namespace Insider.Tests.CloudJobs
{
	// "Облако → Сессии пользователей": rows the company's cloud writes, newest first, by account, database and closed or not.
	public class SessionsTests
	{
		[Fact]
		public async Task SessionsAreListedNewestFirstByAccountAndDatabaseWithClosedOnesOnRequest()
		{
			using var container = TestContainer.Build();
			string name = "test-" + Guid.NewGuid().ToString("N");
			using var connection = new MySqlConnection(TestSettings.ConnectionString);
			var ids = Pages.Account(connection, name);
			// Both databases point at insider_client_test on the same server; only base_name
			// differs.
			int first = Pages.Database(connection, ids, name), second = Pages.Database(connection, ids, name + "-2");
			int user = connection.ExecuteScalar<int>("INSERT INTO cloud_users (login, name, account_id) VALUES (@name, @name, @Account); SELECT LAST_INSERT_ID();", new { name, ids.Account });
			// Each session lasts one hour and ends hoursAgo hours before now. For example,
			// hoursAgo 48 gives a session from 49 hours ago to 48 hours ago.
			int Session(int baseId, bool closed, int hoursAgo) => connection.ExecuteScalar<int>(
				"INSERT INTO cloud_sessions (session_id, user_id, base_id, account_id, is_closed, start_time, end_time)"
				+ " VALUES (@name, @user, @baseId, @Account, @closed, NOW() - INTERVAL @hoursAgo + 1 HOUR, NOW() - INTERVAL @hoursAgo HOUR); SELECT LAST_INSERT_ID();",
				new { name, user, baseId, ids.Account, closed, hoursAgo });
			// The sessions end 48, 0 and 1 hours ago, so newest first the order is openNow,
			// openEarlier, closedOne.
			int closedOne = Session(first, true, 48), openNow = Session(first, false, 0), openEarlier = Session(second, false, 1);

			var journal = new Pages(container).Scope.Resolve<SessionsJournalViewModel>();
			var filter = (SessionsFilterViewModel)journal.JournalFilter;
			// The account filter alone leaves the closed session out.
			filter.Account = filter.UoW.GetById<Account>(ids.Account);
			var rows = await Pages.Load(journal);
			Assert.Equal(new[] { openNow, openEarlier }, rows.Select(x => x.Id));
			// The user name, account and database columns all equal name, because every seeded row
			// used it.
			Assert.Equal((name, name, name), (rows[0].UserName, rows[0].Account, rows[0].Database));

			filter.ShowClosed = true;
			Assert.Equal(new[] { openNow, openEarlier, closedOne }, (await Pages.Load(journal)).Select(x => x.Id));
			// Choosing the second database leaves only its one session.
			filter.Database = filter.UoW.GetById<Database>(second);
			Assert.Equal(new[] { openEarlier }, (await Pages.Load(journal)).Select(x => x.Id));
		}
	}
}
