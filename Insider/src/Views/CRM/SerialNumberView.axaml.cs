/*
 * Avalonia control whose view-model constructor chains to the default one, so the XAML loads
 * before binding.
 */
using Avalonia.Controls;
using Insider.ViewModels.CRM;

namespace Insider.Views.CRM;

public partial class SerialNumberView : UserControl
{
	public SerialNumberView()
	{
		InitializeComponent();
	}

	public SerialNumberView(SerialNumberViewModel viewModel) : this()
	{
		// Overwrites any caller-set CodeVersion before the view model becomes the DataContext.
		viewModel.CodeVersion = 3;
		DataContext = viewModel;
	}
}
