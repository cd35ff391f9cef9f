/*
 * Avalonia account control; the view-model constructor loads the markup first, then sets the given
 * view model as DataContext for bindings.
 */
using Avalonia.Controls;
using Insider.ViewModels.Cloud;

namespace Insider.Views.Cloud
{
	public partial class AccountView : UserControl
	{
		public AccountView()
		{
			InitializeComponent();
		}

		public AccountView(AccountViewModel viewModel) : this()
		{
			this.DataContext = viewModel;
		}

	}
}
