using BRAVEBEX.Launcher;
using BRAVEBEX.Launcher.AppRunner;
using BRAVEBEX.Launcher.ViewModels.PageViewModels;
using Microsoft.Extensions.DependencyInjection;
using QS.Project.Versioning;

namespace Insider
{
	public partial class Program
	{
		/// <summary>
		/// The startup services: in launcher mode its settings file, window, pages and the one
		/// <see cref="InProcessRunner"/> that hands the sign-in on to the program.
		/// </summary>
		static void ConfigureStartupServices(IServiceCollection services, bool startLauncher)
		{
			if(!startLauncher)
				return;
			services.AddSingleton(new LauncherOptions { SettingsJsonFileName = "Insider/launcher.json" });
			services.AddSingleton<InProcessRunner>();
			services.AddSingleton<IApplicationInfo, ApplicationVersionInfo>();
			services.AddTransient<BRAVEBEX.Launcher.Views.MainWindow>();
			services.AddTransient<LoginVM>();
			services.AddTransient<BaseManagementVM>();
		}
	}
}
