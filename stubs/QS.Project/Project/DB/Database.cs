// Stand-in for QS.Project.DB: connection settings, database/user info and NHibernate plumbing for MySQL/MariaDB.
using System.Data.Common;
using MySqlConnector;
using NHibernate;
using NHibernate.Driver;

namespace QS.Project.DB
{
	public interface IDatabaseConnectionSettings
	{
		string ServerName { get; }
		uint Port { get; }
		string DatabaseName { get; }
		string UserName { get; }
		string Password { get; }
	}

	/// <summary>Settings read from a MySQL connection string (Server, Port, Database, User ID, Password).</summary>
	public class DatabaseConnectionSettings : IDatabaseConnectionSettings
	{
		public DatabaseConnectionSettings(string connectionString)
		{
			var b = new MySqlConnectionStringBuilder(connectionString);
			ServerName = b.Server;
			Port = b.Port;
			DatabaseName = b.Database;
			UserName = b.UserID;
			Password = b.Password;
		}

		public string ServerName { get; }
		public uint Port { get; }
		public string DatabaseName { get; }
		public string UserName { get; }
		public string Password { get; }
	}

	public interface IDataBaseInfo
	{
		string Name { get; }
	}

	public class DataBaseInfo : IDataBaseInfo
	{
		public DataBaseInfo(string name) { Name = name; }
		public string Name { get; }
	}

	public interface IUserInfo
	{
		string Name { get; }
		string Email { get; }
	}

	public interface ISessionProvider
	{
		ISession OpenSession();
	}

	public class DefaultSessionProvider : ISessionProvider
	{
		readonly ISessionFactory factory;
		public DefaultSessionProvider(ISessionFactory factory) { this.factory = factory; }
		public ISession OpenSession() => factory.OpenSession();
	}

	/// <summary>Marker: nothing is read from it.</summary>
	public interface IOrmConfig { }

	public class DefaultOrmConfig : IOrmConfig { }

	public interface IConnectionFactory
	{
		DbConnection OpenConnection();
	}

	public class MySqlConnectionFactory : IConnectionFactory
	{
		readonly string connectionString;
		public MySqlConnectionFactory(string connectionString) { this.connectionString = connectionString; }

		public DbConnection OpenConnection()
		{
			var connection = new MySqlConnection(connectionString);
			connection.Open();
			return connection;
		}
	}

	/// <summary>NHibernate driver for MySqlConnector (NHibernate's MySqlDataDriver loads MySql.Data).</summary>
	public class MySqlConnectorDriver : DriverBase
	{
		public override DbConnection CreateConnection() => new MySqlConnection();
		public override DbCommand CreateCommand() => new MySqlCommand();
		public override bool UseNamedPrefixInSql => true;
		public override bool UseNamedPrefixInParameter => true;
		public override string NamedPrefix => "@";
		public override bool SupportsMultipleOpenReaders => false;
	}
}
