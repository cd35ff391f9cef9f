/*
 * Avalonia control that loads its markup and can take a given view model as DataContext.
 */
using Avalonia.Controls;
using Insider.ViewModels.Cloud;

namespace Insider.Views.Cloud
{
	public partial class DatabaseAccessView : UserControl
	{
		public DatabaseAccessView()
		{
			InitializeComponent();
		}
		
		/// <summary>
		/// Chains to this() so the markup loads before the view model is set.
		/// </summary>
		public DatabaseAccessView(DatabaseAccessViewModel viewModel) : this()
		{
			DataContext = viewModel;
		}

	}
}
