/*
 * Checks that the version dialog parses typed text into four numbers, filling the missing parts
 * with zero. It also checks that text which does not parse leaves the last parsed numbers in
 * place.
 */
using System;
using Autofac;
using Dapper;
using Insider.ViewModels.Production;
using MySqlConnector;
using QS.Project.Domain;
using Xunit;

namespace Insider.Tests.Core
{
	// "Версии продуктов": the typed version text is stored as the four version numbers.
	public class ProductVersionViewModelTests
	{
		[Fact]
		public void VersionTextIsStoredAsFourNumbersAndBadTextKeepsThem()
		{
			using var container = TestContainer.Build();
			using var scope = container.BeginLifetimeScope();
			var vm = scope.Resolve<ProductVersionViewModel>(new TypedParameter(typeof(IEntityUoWBuilder), EntityUoWBuilder.ForCreate()));
			vm.Entity.Date = DateTime.Today;
			vm.Entity.Comment = "test " + Guid.NewGuid();

			vm.VersionText = "1.2";
			Assert.True(vm.VersionIsCorrect);
			// 1.x is rejected, so the save below stores the numbers parsed from 1.2.
			vm.VersionText = "1.x";
			Assert.False(vm.VersionIsCorrect);
			Assert.True(vm.Save());

			using var connection = new MySqlConnection(TestSettings.ConnectionString);
			var stored = connection.QuerySingle<(uint, uint, uint, uint)>(
				"SELECT version_major, version_minor, version_build, version_revision FROM product_versions WHERE id = @Id", new { vm.Entity.Id });
			// 1.2 becomes 1, 2, 0, 0.
			Assert.Equal((1u, 2u, 0u, 0u), stored);
		}
	}
}
