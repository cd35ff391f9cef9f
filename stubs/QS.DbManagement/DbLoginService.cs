// Stand-in for the company's sign-in service: signs in to the MariaDB server itself and answers its databases.
using System;
using System.Collections.Generic;
using System.Linq;
using Dapper;
using MySqlConnector;
using QS.DbManagement.Responces;

namespace QS.DbManagement
{
	public class DbLoginService
	{
		static readonly string[] SystemSchemas = { "information_schema", "mysql", "performance_schema", "sys" };
		readonly MySqlConnectionStringBuilder server;

		public DbLoginService(string host, uint port, string login, string password)
		{
			server = new MySqlConnectionStringBuilder { Server = host, Port = port, UserID = login, Password = password };
		}

		/// <summary>Signs in and answers the server's databases, system schemas left out; a refused sign-in throws MySqlException.</summary>
		public List<string> GetDatabases()
		{
			using var connection = new MySqlConnection(server.ConnectionString);
			return connection.Query<string>("SHOW DATABASES").Where(name => !SystemSchemas.Contains(name)).ToList();
		}

		/// <summary>What the program needs to open that database: its connection string, the login and a new session.</summary>
		public LoginToDatabaseResponse LoginToDatabase(string database)
		{
			var connection = new MySqlConnectionStringBuilder(server.ConnectionString) { Database = database };
			return new LoginToDatabaseResponse {
				ConnectionString = connection.ConnectionString,
				Login = server.UserID,
				Parameters = { ["SessionId"] = Guid.NewGuid().ToString(), ["BaseTitle"] = database }
			};
		}
	}
}
