// Stand-in for the QS progress window's content: the text and bar of ProgressWindowViewModel (the navigation shows it as a modal window).
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using QS.Dialog.ViewModels;

namespace QS.Dialog.Views
{
	public class ProgressWindowView : UserControl
	{
		public ProgressWindowView(ProgressWindowViewModel viewModel)
		{
			DataContext = viewModel;
			Content = new StackPanel { Margin = new Thickness(16), Spacing = 8, Width = 400, Children = {
				new TextBlock { [!TextBlock.TextProperty] = new Binding(nameof(ProgressWindowViewModel.Text)) },
				new ProgressBar { [!ProgressBar.MaximumProperty] = new Binding(nameof(ProgressWindowViewModel.Maximum)),
					[!ProgressBar.ValueProperty] = new Binding(nameof(ProgressWindowViewModel.Value)) } } };
		}
	}
}
