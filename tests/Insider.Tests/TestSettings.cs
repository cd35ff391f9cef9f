using System;
using Xunit;

// The tests share one database and the journals' UI hook: they run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Insider.Tests
{
	/// <summary>Where the tests find MariaDB and the cloud stand-in; tools/test.sh sets both up.</summary>
	public static class TestSettings
	{
		public static string ConnectionString =>
			Environment.GetEnvironmentVariable("INSIDER_TEST_DB")
			?? "Server=127.0.0.1;Port=3306;Database=insider_test;User ID=insider;Password=insider";

		/// <summary>The stand-in server's data folder, to read back what a job sent it.</summary>
		public static string CloudDataFolder => Environment.GetEnvironmentVariable("INSIDER_CLOUD_DATA");
	}
}
