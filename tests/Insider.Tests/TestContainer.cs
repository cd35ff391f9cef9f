using System;
using System.Threading.Tasks;
using Autofac;
using Insider.Tools.Logo;
using QS.Dialog;
using QS.Navigation;
using QS.Project.Domain;

namespace Insider.Tests
{
	/// <summary>
	/// The program's container (InsiderApp.BuildMainContainer) on the test database, with answers in place of the
	/// dialogs' UI services: every question is answered yes, no file is picked, nothing is opened.
	/// </summary>
	public static class TestContainer
	{
		public static IContainer Build()
		{
			return InsiderApp.BuildMainContainer(TestSettings.ConnectionString, "insider", Guid.NewGuid().ToString(),
				builder => builder.RegisterType<Answers>().As<IInteractiveService>().As<ILogoFilePicker>().As<INavigationManager>());
		}

		/// <summary>An entity dialog in its own scope, as the navigation opens it (its own unit of work).</summary>
		public static T Dialog<T>(IContainer container, IEntityUoWBuilder builder) =>
			container.BeginLifetimeScope().Resolve<T>(new TypedParameter(typeof(IEntityUoWBuilder), builder));

		class Answers : IInteractiveService, ILogoFilePicker, INavigationManager
		{
			public bool Question(string message, string title = null) => true;
			public void ShowMessage(ImportanceLevel level, string message, string title = null) { }
			public Task<string> PickImageAsync(string title) => Task.FromResult<string>(null);
			public IPage<T> OpenViewModel<T>(IDialogViewModel master = null) => throw new NotSupportedException();
			public IPage<T> OpenViewModel<T, TArg>(IDialogViewModel master, TArg arg) => throw new NotSupportedException();
			public bool AskClosePage(IPage page, CloseSource source = CloseSource.ClosePage) => throw new NotSupportedException();
		}
	}
}
