/*
 * Backs the window that offers the releases newer than the installed version. The releases arrive
 * newest first, so the first one gives NewVersion and starts as the selection; changing the
 * selection refreshes the comment and the database warning. Skip and disable change the shared
 * updater settings, save them and close the window. Install downloads the chosen installer to the
 * temp folder, opens it and closes the window.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Windows.Input;
using BRAVEBEX.Updates;
using QS.Commands;
using QS.Navigation;
using QS.Project.Versioning;
using QS.Utilities.Processes;
using QS.ViewModels.Dialog;

namespace BRAVEBEX.Updater.App.ViewModels
{
	/// <summary>The releases newer than the installed version (newest first) and what to do about them.</summary>
	public class NewVersionViewModel : WindowDialogViewModelBase
	{
		readonly IUpdaterSettings settings;

		public NewVersionViewModel(ReleaseInfo[] releases, IApplicationInfo application, IUpdaterSettings settings, INavigationManager navigation)
			: base(navigation)
		{
			Title = "Обновление";
			this.settings = settings;
			SelectableReleases = releases;
			Releases = releases.Select(r => new ReleaseItem(r)).ToArray();
			// An empty array throws here, so the window needs at least one release.
			selectedRelease = releases[0];
			InstalledVersion = application.Version.ToString();
			InstallCommand = new DelegateCommand(Install);
			LaterCommand = new DelegateCommand(() => Close(false, CloseSource.Cancel));
			// Skipping stores the newest version, not the selected one, so the window stays away
			// until a release newer than that appears.
			SkipVersionCommand = new DelegateCommand(() => Remember(() => settings.SkippedVersion = NewVersion));
			DisableUpdatesCommand = new DelegateCommand(() => Remember(() => settings.UpdatesDisabled = true));
		}

		public string NewVersion => SelectableReleases[0].Version.ToString();
		public string InstalledVersion { get; }
		public string Comment => SelectedRelease?.Comment;
		public bool HasComment => !String.IsNullOrWhiteSpace(Comment);
		public ReleaseItem[] Releases { get; }
		public ReleaseInfo[] SelectableReleases { get; }
		public bool CanSelectVersion => SelectableReleases.Length > 1;

		ReleaseInfo selectedRelease;
		public ReleaseInfo SelectedRelease {
			get => selectedRelease;
			set {
				// SetField reports whether the value changed; only then are the properties that
				// depend on the selection raised again.
				if(SetField(ref selectedRelease, value)) {
					OnPropertyChanged(nameof(Comment));
					OnPropertyChanged(nameof(HasComment));
					OnPropertyChanged(nameof(Warning));
					OnPropertyChanged(nameof(HasWarning));
				}
			}
		}

		/// <summary>Said when a release up to the chosen one needs the database updated.</summary>
		public string Warning {
			get {
				// Lists every release up to and including the selected one that changes the
				// database. For example, with 3.2, 3.1 and 3.0 offered and only 3.1 needing an
				// update, selecting 3.0 lists nothing, while selecting 3.2 lists 3.1.
				var updates = SelectableReleases.Where(r => r.Version <= SelectedRelease?.Version && r.DbUpdate != DbUpdateKind.None).Select(r => r.Version).ToArray();
				return updates.Length == 0 ? null : $"Установка потребует обновления базы данных (версии с изменениями базы: {String.Join(", ", updates)}).";
			}
		}
		public bool HasWarning => Warning != null;
		public bool CanDisableUpdates => settings.CanDisableUpdates;

		public ICommand InstallCommand { get; }
		public ICommand LaterCommand { get; }
		public ICommand SkipVersionCommand { get; }
		public ICommand DisableUpdatesCommand { get; }

		void Remember(Action change)
		{
			change();
			settings.Save();
			Close(false, CloseSource.Cancel);
		}

		/// <summary>Downloads the chosen release's installer to a temporary file and opens it.</summary>
		async void Install()
		{
			var link = new Uri(SelectedRelease.InstallerLink);
			// The file keeps the installer's own name from the link path and overwrites any file
			// of that name already in the temp folder.
			var file = Path.Combine(Path.GetTempPath(), Path.GetFileName(link.LocalPath));
			using(var client = new HttpClient())
				await File.WriteAllBytesAsync(file, await client.GetByteArrayAsync(link));
			OpenHelper.OpenUrl(file);
			Close(false, CloseSource.Save);
		}
	}

	public class ReleaseItem
	{
		readonly ReleaseInfo release;

		public ReleaseItem(ReleaseInfo release)
		{
			this.release = release;
			OpenNewsCommand = new DelegateCommand(() => OpenHelper.OpenUrl(release.NewsLink));
		}

		public string Version => release.Version.ToString();
		/// <summary>
		/// Shown as a two-digit day and month and a four-digit year, separated by dots.
		/// </summary>
		public string Date => release.Date.ToString("dd.MM.yyyy");
		public string Changes => release.Changes;
		public bool HasDbUpdate => release.DbUpdate != DbUpdateKind.None;
		public bool IsDbUpdateCritical => release.DbUpdate == DbUpdateKind.Critical;
		public string DbUpdateTooltip => IsDbUpdateCritical ? "Критическое обновление базы данных" : "Требуется обновление базы данных";
		public bool HasNews => !String.IsNullOrWhiteSpace(release.NewsLink);
		public ICommand OpenNewsCommand { get; }
	}
}
