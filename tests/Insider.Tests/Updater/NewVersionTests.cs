using System;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using BRAVEBEX.Launcher;
using BRAVEBEX.Updater;
using BRAVEBEX.Updater.App;
using BRAVEBEX.Updater.App.ViewModels;
using QS.Project.Versioning;
using Xunit;

namespace Insider.Tests.Updater
{
	// At the launcher's start the update check asks the cloud stand-in for newer releases; NewVersionView shows them.
	public class NewVersionTests
	{
		/// <summary>
		/// The installed version is 1.1, so release 1.0 is older and only 1.2 and 1.3 count as
		/// newer.
		/// </summary>
		class Installed : IApplicationInfo
		{
			public string ProductName { get; init; }
			public string ProductTitle => ProductName;
			public int ProductCode => 0;
			public string Modification => "";
			public Version Version => new Version(1, 1, 0, 0);
		}

		/// <summary>
		/// A unique product name means only this test's releases match.
		/// </summary>
		readonly Installed installed = new Installed { ProductName = "UpdaterTest-" + Guid.NewGuid().ToString("N") };
		readonly string settingsFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json");

		/// <summary>
		/// releases.json is rewritten by every test, so each one starts from 1.0, 1.2 and 1.3.
		/// </summary>
		public NewVersionTests() => WriteReleases("1.0.0.0", "1.2.0.0", "1.3.0.0");

		void WriteReleases(params string[] versions) =>
			File.WriteAllText(Path.Combine(TestSettings.CloudDataFolder, "releases.json"), JsonSerializer.Serialize(versions.Select(v => new {
				product = installed.ProductName, channel = "Stable", version = v, date = "2025-03-01", changes = "Изменения " + v,
				newsLink = "", installerLink = "http://127.0.0.1/setup.exe", dbUpdate = v == "1.2.0.0" ? "Required" : "None", comment = ""
			})));

		UpdateChecker Checker(LauncherSettings settings) => new UpdateChecker(installed, new UpdateChannelService(settings), settings, null);

		[Fact]
		public async Task ListsNewerReleasesNewestFirstAndMarksDbUpdate()
		{
			var settings = new LauncherSettings(settingsFile);
			var vm = new NewVersionViewModel(await Checker(settings).FindReleasesAsync(), installed, settings, null);

			// Newer releases are listed newest first; 1.0 is left out.
			Assert.Equal(new[] { "1.3.0.0", "1.2.0.0" }, vm.Releases.Select(r => r.Version));
			Assert.Equal(new[] { false, true }, vm.Releases.Select(r => r.HasDbUpdate));
			// The warning names the release that needs a database update.
			Assert.Contains("1.2.0.0", vm.Warning);
		}

		[Fact]
		public async Task SkippedVersionKeepsTheWindowAwayUntilANewerOne()
		{
			var settings = new LauncherSettings(settingsFile);
			var vm = new NewVersionViewModel(await Checker(settings).FindReleasesAsync(), installed, settings, null);
			vm.SkipVersionCommand.Execute(null);

			var reloaded = new LauncherSettings(settingsFile);
			// Reload reads the skip saved by the first settings object from the file.
			reloaded.Reload();
			// After skipping, nothing is offered, not even 1.2.
			Assert.Empty(await Checker(reloaded).FindReleasesAsync());
			WriteReleases("1.3.0.0", "1.4.0.0");
			// Once a release newer than the skipped one appears, both 1.3 and 1.4 are offered
			// again.
			Assert.Equal(2, (await Checker(reloaded).FindReleasesAsync()).Length);
		}
	}
}
