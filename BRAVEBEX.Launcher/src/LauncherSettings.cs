/*
 * Loads and saves the launcher's settings as indented camel-case JSON in a file under the user's
 * application-data folder. The public constructor only fixes the path. Reload must run to read the
 * file; it copies each saved property onto this instance and falls back to the defaults when the
 * file does not exist. Save writes every public property back, creating the folder first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;
using BRAVEBEX.Updater;
using QS.Configuration;

namespace BRAVEBEX.Launcher
{
	public class LauncherOptions
	{
		/// <summary>The settings file, relative to the user's configuration folder.</summary>
		public string SettingsJsonFileName { get; set; }
	}

	/// <summary>A MariaDB server the launcher signs in to.</summary>
	public class LauncherConnection
	{
		public string Name { get; set; }
		public string Server { get; set; }
		public uint Port { get; set; }
	}

	/// <summary>The launcher's JSON settings file in the user's configuration folder: the connections and the updater's settings.</summary>
	public class LauncherSettings : IChangeableConfiguration, IUpdaterSettings
	{
		static readonly JsonSerializerOptions json = new JsonSerializerOptions(JsonSerializerDefaults.Web) { WriteIndented = true };
		readonly string fileName;

		public LauncherSettings(string jsonFileName)
		{
			fileName = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), jsonFileName);
		}

		/// <summary>
		/// The serializer builds instances through this constructor, which leaves fileName null, so
		/// such an instance only carries values for Reload to copy.
		/// </summary>
		[JsonConstructor]
		LauncherSettings() { }

		/// <summary>Without a file: this machine's MariaDB.</summary>
		public List<LauncherConnection> Connections { get; set; } = new List<LauncherConnection> {
			new LauncherConnection { Name = "Этот компьютер", Server = "localhost", Port = 3306 }
		};
		public string Channel { get; set; } = "Stable";
		public string SkippedVersion { get; set; }
		public bool UpdatesDisabled { get; set; }
		public bool CanDisableUpdates { get; set; } = true;

		public void Reload()
		{
			var saved = File.Exists(fileName) ? JsonSerializer.Deserialize<LauncherSettings>(File.ReadAllText(fileName), json) : new LauncherSettings();
			Connections = saved.Connections;
			Channel = saved.Channel;
			SkippedVersion = saved.SkippedVersion;
			UpdatesDisabled = saved.UpdatesDisabled;
			CanDisableUpdates = saved.CanDisableUpdates;
		}

		public void Save()
		{
			// Path.GetDirectoryName keeps any subfolders given in the relative file name, so those
			// are created too.
			Directory.CreateDirectory(Path.GetDirectoryName(fileName));
			File.WriteAllText(fileName, JsonSerializer.Serialize(this, json));
		}
	}
}
