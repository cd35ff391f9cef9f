/*
 * Avalonia control for filtering bug reports; the view-model constructor loads the markup first,
 * then binds the supplied view model.
 */
using Avalonia.Controls;
using Insider.Journal.ViewModels.Bug;

namespace Insider.Journal.Views.Bug
{
	public partial class BugReportFilterView : UserControl
	{
		public BugReportFilterView()
		{
			this.InitializeComponent();
		}

		public BugReportFilterView(BugReportFilterViewModel viewModel) : this()
		{
			this.DataContext = viewModel;
		}
	}
}
