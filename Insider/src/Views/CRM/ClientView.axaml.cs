/*
 * Avalonia control that loads its markup, optionally bound to a supplied view model.
 */
using Avalonia.Controls;
using Insider.ViewModels.CRM;

namespace Insider.Views.CRM
{
	public partial class ClientView : UserControl
	{
		public ClientView()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Chaining to this() loads the markup before DataContext is set.
		/// </summary>
		public ClientView(ClientViewModel viewModel) : this()
		{
			DataContext = viewModel;
		}
	}
}
