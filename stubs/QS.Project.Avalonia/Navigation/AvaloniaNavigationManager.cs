// Stand-in for QS.Navigation.AvaloniaNavigationManager: opens view models in their own lifetime scope as tabs of NavigationManagerView or as windows.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Autofac;
using Autofac.Core;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Threading;
using QS.Dialog;
using QS.Journal;
using QS.Navigation.Views;
using QS.ViewModels.Dialog;

namespace QS.Navigation
{
	public class AvaloniaNavigationManager : INavigationManager
	{
		class PageInfo
		{
			public ILifetimeScope Scope;
			public Window Window;
			public bool Modal;
			public IPage Master;
			public System.Action<CloseSource> Closed;
		}

		readonly ILifetimeScope scope;
		readonly IAvaloniaViewResolver resolver;
		readonly Dictionary<IPage, PageInfo> infos = new Dictionary<IPage, PageInfo>();

		public AvaloniaNavigationManager(ILifetimeScope scope, IAvaloniaViewResolver resolver)
		{
			this.scope = scope;
			this.resolver = resolver;
			ViewLocator.Resolver = resolver;
			JournalViewModelBase.UiInvoke = action => Dispatcher.UIThread.Post(action);
		}

		/// <summary>Open pages: tabs and windows.</summary>
		public ObservableCollection<IPage> Pages { get; } = new ObservableCollection<IPage>();

		/// <summary>Set by NavigationManagerView; without it (the launcher) every page opens as a window.</summary>
		internal NavigationManagerView TabHost { get; set; }

		public IPage<TViewModel> OpenViewModel<TViewModel>(IDialogViewModel master = null) => Open<TViewModel>(master);

		public IPage<TViewModel> OpenViewModel<TViewModel, TArg1>(IDialogViewModel master, TArg1 arg) => Open<TViewModel>(master, new TypedParameter(typeof(TArg1), arg));

		IPage<TViewModel> Open<TViewModel>(IDialogViewModel master, params Parameter[] parameters)
		{
			var pageScope = scope.BeginLifetimeScope();
			Page<TViewModel> page;
			Control view;
			try {
				var viewModel = pageScope.Resolve<TViewModel>(master == null ? parameters : parameters.Append(new TypedParameter(typeof(IDialogViewModel), master)));
				var service = viewModel.GetType().GetProperty("InteractiveService");
				if(service?.PropertyType == typeof(IInteractiveService))
					service.SetValue(viewModel, pageScope.ResolveOptional<IInteractiveService>());
				page = new Page<TViewModel>(viewModel);
				view = resolver.Resolve(viewModel) ?? new TextBlock { Text = "Нет представления для " + viewModel.GetType().FullName };
			}
			catch {
				pageScope.Dispose();
				throw;
			}
			var info = new PageInfo { Scope = pageScope, Closed = page.OnClosed };
			infos.Add(page, info);
			Pages.Add(page);
			if(page.ViewModel is IDialogViewModel dialog)
				dialog.CloseRequested += (s, e) => ClosePage(page, e.CloseSource);
			Control content = view is ISelfScrollingView ? view : new ScrollViewer { Content = view };

			info.Master = master == null ? null : infos.Keys.FirstOrDefault(p => p.ViewModel == master);
			var masterInfo = info.Master == null ? null : infos[info.Master];
			var masterWindow = masterInfo?.Window;
			if(TabHost != null && masterWindow == null && !(page.ViewModel is WindowDialogViewModelBase)) {
				TabHost.Add(page, content, () => AskClosePage(page));
				return page;
			}
			var window = info.Window = new Window { Content = content, WindowStartupLocation = WindowStartupLocation.CenterOwner, [!Window.TitleProperty] = new Binding("Title") { Source = page.ViewModel } };
			if(page.ViewModel is IJournalViewModel) {
				window.Width = 1000;
				window.Height = 650;
			} else {
				window.SizeToContent = SizeToContent.WidthAndHeight;
				window.MaxWidth = 1400;
				window.MaxHeight = 900;
			}
			window.Closing += (s, e) => {
				if(infos.ContainsKey(page) && !e.IsProgrammatic && e.CloseReason == WindowCloseReason.WindowClosing && page.ViewModel is IDialogViewModel d && !d.CanClose(CloseSource.ClosePage))
					e.Cancel = true;
			};
			window.Closed += (s, e) => ClosePage(page, CloseSource.ClosePage);
			var owner = masterWindow ?? AvaloniaWindows.Owner();
			if(owner != null && !owner.IsVisible)
				owner = null;
			info.Modal = (page.ViewModel as WindowDialogViewModelBase)?.IsModal == true || masterInfo?.Modal == true;
			if(owner != null && info.Modal)
				window.ShowDialog(owner);
			else if(owner != null)
				window.Show(owner);
			else
				window.Show();
			return page;
		}

		public bool AskClosePage(IPage page, CloseSource source = CloseSource.ClosePage)
		{
			if(page.ViewModel is IDialogViewModel dialog && !dialog.CanClose(source))
				return false;
			ClosePage(page, source);
			return true;
		}

		void ClosePage(IPage page, CloseSource source)
		{
			if(!infos.Remove(page, out var info))
				return;
			Pages.Remove(page);
			TabHost?.Remove(page, info.Master);
			info.Window?.Close();
			info.Closed(source);
			info.Scope.Dispose();
		}
	}
}
