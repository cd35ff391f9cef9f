/*
 * Avalonia user control; the view-model constructor chains to the parameterless one, loading XAML
 * before setting DataContext.
 */
using Avalonia.Controls;
using Insider.ViewModels.Bug;

namespace Insider.Views.Bug;

public partial class MarkAsFixedView : UserControl
{
	public MarkAsFixedView()
	{
		InitializeComponent();
	}

	public MarkAsFixedView(MarkAsFixedViewModel viewModel) : this ()
	{
		DataContext = viewModel;
	}
	
}
