/*
 * Sets up Autofac registrations for the app's navigation. Views are found by scanning the
 * assemblies that hold NewVersionView and ClientJournalGridView. One shared view resolver is also
 * registered, together with the main window and the change-log view model.
 */
using Autofac;
using QS.Journal;
using QS.Journal.Actions;
using QS.Journal.Search;
using QS.Journal.Views;
using QS.Navigation;
using QS.Project;
using BRAVEBEX.Updater.App.Views;
using QS.Project.Versioning.ViewModels;
using Insider.Journal.Views.CRM;
namespace Insider
{
	internal static class DependencyInjection
	{
		public static ContainerBuilder AddInsiderNavigation(this ContainerBuilder builder) {
			builder.AddAvaloniaNavigation(typeof(NewVersionView).Assembly, typeof(ClientJournalGridView).Assembly);
			// The shared resolver wraps the view factory and the assembly-based resolver. It
			// explicitly pairs the journal, search and journal-actions view-model types with their
			// views.
			builder.Register<IAvaloniaViewResolver>(ctx => new AvaloniaRegisteredViewResolver(ctx.Resolve<AvaloniaViewFactory>(), ctx.Resolve<AvaloniaViewResolver>()).RegisterView<IJournalViewModel, JournalView>().RegisterView<SearchViewModel, SearchView>().RegisterView<IButtonJournalActionsViewModel, ButtonJournalActionsView>()).SingleInstance();
			builder.RegisterType<MainWindow>();
			builder.RegisterType<ChangeLogViewModel>().AsSelf();
			return builder;
		}
	}
}
