/*
 * Avalonia user control; the view-model constructor first loads the markup, then sets DataContext.
 */
using Avalonia.Controls;
using Insider.ViewModels.Cloud;

namespace Insider.Views.Cloud;
public partial class DatabaseView : UserControl
{
	public DatabaseView()
	{
		InitializeComponent();
	}
	public DatabaseView(DatabaseViewModel viewModel) : this()
	{
		DataContext = viewModel;
	}
}
