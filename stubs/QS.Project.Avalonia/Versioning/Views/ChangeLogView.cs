// Stand-in for the QS change log view: the text of ChangeLogViewModel.
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Media;
using QS.Project.Versioning.ViewModels;

namespace QS.Project.Versioning.Views
{
	public class ChangeLogView : UserControl
	{
		public ChangeLogView(ChangeLogViewModel viewModel)
		{
			DataContext = viewModel;
			Content = new SelectableTextBlock { Margin = new Thickness(16), TextWrapping = TextWrapping.Wrap, [!SelectableTextBlock.TextProperty] = new Binding(nameof(ChangeLogViewModel.Text)) };
		}
	}
}
