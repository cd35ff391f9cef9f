/*
 * Avalonia control code-behind; constructing it loads its markup layout.
 */
using Avalonia.Controls;
using Insider.Journal.ViewModels.Cloud;
using Avalonia;
using Avalonia.Data;

namespace Insider.Journal.Views.Cloud
{
	public partial class CloudUserFilterView : UserControl
	{
		public CloudUserFilterView()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Chains to this() so the layout loads before the view model is set as DataContext.
		/// </summary>
		public CloudUserFilterView(CloudUserFilterViewModel viewModel) : this()
		{
			DataContext = viewModel;
		}

	}
}
