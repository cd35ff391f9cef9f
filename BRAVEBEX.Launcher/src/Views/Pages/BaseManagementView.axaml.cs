using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using BRAVEBEX.Launcher.ViewModels.PageViewModels;

namespace BRAVEBEX.Launcher.Views.Pages;

public partial class BaseManagementView : UserControl
{
	public BaseManagementView (BaseManagementVM viewModel)
	{
        InitializeComponent ();
        DataContext = viewModel;
    }
}
