using System;
using System.Threading.Tasks;
using Autofac;
using BRAVEBEX.Cloud;
using BRAVEBEX.Updater.App;
using BRAVEBEX.Updater.App.ViewModels;
using BRAVEBEX.Updates;
using NLog;
using QS.Configuration;
using QS.Navigation;
using QS.Project.Versioning;

namespace BRAVEBEX.Updater
{
	/// <summary>The updater's part of the launcher's settings.</summary>
	public interface IUpdaterSettings
	{
		string Channel { get; }
		/// <summary>The newest version the user chose to skip; no window until a newer one.</summary>
		string SkippedVersion { get; set; }
		bool UpdatesDisabled { get; set; }
		bool CanDisableUpdates { get; }
		void Save();
	}

	/// <summary>Asks the update server for releases newer than the installed one and shows them.</summary>
	public class UpdateChecker
	{
		static readonly Logger logger = LogManager.GetCurrentClassLogger();
		readonly IApplicationInfo application;
		readonly IUpdateChannelService channel;
		readonly IUpdaterSettings settings;
		readonly INavigationManager navigation;

		public UpdateChecker(IApplicationInfo application, IUpdateChannelService channel, IUpdaterSettings settings, INavigationManager navigation)
		{
			this.application = application;
			this.channel = channel;
			this.settings = settings;
			this.navigation = navigation;
		}

		/// <summary>Newer releases, newest first; none when updates are off or the newest is skipped.</summary>
		public async Task<ReleaseInfo[]> FindReleasesAsync()
		{
			if(settings.UpdatesDisabled || CloudSettings.ServerUrl == null)
				return Array.Empty<ReleaseInfo>();
			var releases = await ReleaseInfo.LoadAsync(application.ProductName, channel.Channel, application.Version);
			if(releases.Length > 0 && Version.TryParse(settings.SkippedVersion, out var skipped) && releases[0].Version <= skipped)
				return Array.Empty<ReleaseInfo>();
			return releases;
		}

		public async Task RunAsync()
		{
			try {
				var releases = await FindReleasesAsync();
				if(releases.Length > 0)
					navigation.OpenViewModel<NewVersionViewModel, ReleaseInfo[]>(null, releases);
			}
			catch(Exception e) {
				logger.Warn(e, "Не удалось проверить обновления.");
			}
		}
	}

	public class UpdaterDesktopAutofacModule : Module
	{
		protected override void Load(ContainerBuilder builder)
		{
			builder.Register(c => (IUpdaterSettings)c.Resolve<IChangeableConfiguration>());
			builder.RegisterType<UpdateChecker>().AsSelf();
		}
	}
}

namespace BRAVEBEX.Updater.App
{
	public interface IUpdateChannelService
	{
		string Channel { get; }
	}

	/// <summary>The update channel chosen in the settings.</summary>
	public class UpdateChannelService : IUpdateChannelService
	{
		readonly IUpdaterSettings settings;
		public UpdateChannelService(IUpdaterSettings settings) { this.settings = settings; }
		public string Channel => settings.Channel;
	}

	public class UpdaterAppAutofacModule : Module
	{
		protected override void Load(ContainerBuilder builder)
		{
			builder.RegisterType<UpdateChannelService>().As<IUpdateChannelService>().SingleInstance();
			builder.RegisterType<NewVersionViewModel>().AsSelf();
		}
	}
}

namespace BRAVEBEX.Launcher.Updates
{
	public static class LauncherUpdates
	{
		/// <summary>The check the launcher runs when its window opens, and the window it shows.</summary>
		public static ContainerBuilder AddLauncherUpdates(this ContainerBuilder builder)
		{
			builder.RegisterModule<BRAVEBEX.Updater.UpdaterDesktopAutofacModule>();
			builder.RegisterType<NewVersionViewModel>().AsSelf();
			return builder;
		}
	}
}
