/*
 * Avalonia control for a cloud user, optionally bound to its view model.
 */
using Avalonia.Controls;
using Insider.ViewModels.Cloud;

namespace Insider.Views.Cloud {

	public partial class CloudUserView : UserControl {

		public CloudUserView() {
			InitializeComponent();
		}

		/// <summary>
		/// Chains to this() so the layout loads before the data context is set.
		/// </summary>
		public CloudUserView(CloudUserViewModel viewModel) : this() {
			DataContext = viewModel;
		}

	}
}
