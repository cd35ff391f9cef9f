// Stand-in for QS.Navigation: the contract between view models and the page/window host (implemented on the Avalonia side).
using System;
using System.ComponentModel;

namespace QS.Navigation
{
	/// <summary>Why a page closed: reported in <see cref="PageClosedEventArgs"/>.</summary>
	public enum CloseSource
	{
		/// <summary>The view model saved (or confirmed) and closed itself.</summary>
		Save,
		/// <summary>The view model was cancelled.</summary>
		Cancel,
		/// <summary>The user closed the tab or window.</summary>
		ClosePage,
		/// <summary>The program is closing.</summary>
		App,
		/// <summary>The view model closed itself for another reason (e.g. a journal after a selection).</summary>
		Self
	}

	public class PageClosedEventArgs : EventArgs
	{
		public PageClosedEventArgs(CloseSource closeSource) { CloseSource = closeSource; }
		public CloseSource CloseSource { get; }
	}

	/// <summary>
	/// A view model that lives in a page (tab) or window of the host.
	/// The host shows <see cref="Title"/> (and follows its PropertyChanged), closes the page when the view model raises
	/// <see cref="CloseRequested"/> (then raises the page's PageClosed with the same CloseSource), and before closing a page
	/// for the user or the program (tab close button, window close, <see cref="INavigationManager.AskClosePage"/>) asks
	/// <see cref="CanClose"/>.
	/// </summary>
	public interface IDialogViewModel : INotifyPropertyChanged
	{
		string Title { get; }
		/// <summary>Raised by the view model to have its page closed now; args.CloseSource is reported in PageClosed.</summary>
		event EventHandler<PageClosedEventArgs> CloseRequested;
		/// <summary>false keeps the page open (e.g. the user declined to lose unsaved changes).</summary>
		bool CanClose(CloseSource source);
	}

	/// <summary>An open page (tab or window) of the host.</summary>
	public interface IPage
	{
		object ViewModel { get; }
		/// <summary>The view model's Title (bind ViewModel.Title to follow changes).</summary>
		string Title { get; }
		/// <summary>Raised once, after the page was closed.</summary>
		event EventHandler<PageClosedEventArgs> PageClosed;
	}

	public interface IPage<out TViewModel> : IPage
	{
		new TViewModel ViewModel { get; }
	}

	/// <summary>A ready IPage for hosts: call <see cref="OnClosed"/> when the page has been closed.</summary>
	public class Page<TViewModel> : IPage<TViewModel>
	{
		public Page(TViewModel viewModel) { ViewModel = viewModel; }
		public TViewModel ViewModel { get; }
		object IPage.ViewModel => ViewModel;
		public string Title => (ViewModel as IDialogViewModel)?.Title;
		public event EventHandler<PageClosedEventArgs> PageClosed;
		public void OnClosed(CloseSource source) => PageClosed?.Invoke(this, new PageClosedEventArgs(source));
	}

	/// <summary>
	/// Opens view models as pages. Implementation contract (Avalonia side):
	/// TVM is resolved from Autofac in a new child lifetime scope of the page, disposed when the page closes (entity dialogs
	/// take their IUnitOfWork from that scope, journals and filters are IDisposable); a WindowDialogViewModelBase is shown as
	/// a window (modal when IsModal), anything else as a tab; an EntityDialogViewModelBase gets its InteractiveService set
	/// right after resolving. <paramref name="master"/> is the opener (may be null).
	/// </summary>
	public interface INavigationManager
	{
		IPage<TViewModel> OpenViewModel<TViewModel>(IDialogViewModel master = null);
		/// <summary>As above; <paramref name="arg"/> goes to TVM's constructor parameter of type TArg1 (TypedParameter).</summary>
		IPage<TViewModel> OpenViewModel<TViewModel, TArg1>(IDialogViewModel master, TArg1 arg);
		/// <summary>Closes the page unless its view model's CanClose(source) refuses; true when closed.</summary>
		bool AskClosePage(IPage page, CloseSource source = CloseSource.ClosePage);
	}

	/// <summary>Marker for views that scroll their content themselves: the host must not wrap them in a ScrollViewer.</summary>
	public interface ISelfScrollingView { }
}
