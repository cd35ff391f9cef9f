/*
 * Loads its XAML layout and, when given a product-version view model, uses it as the data context
 * for bindings.
 */
using Avalonia.Controls;
using Insider.ViewModels.Production;

namespace Insider.Views.Production;

public partial class ProductVersionView : UserControl
{
	public ProductVersionView()
	{
		InitializeComponent();
	}

	/// <summary>
	/// Chains to the parameterless constructor so the layout exists before the DataContext is set.
	/// </summary>
	public ProductVersionView(ProductVersionViewModel viewModel) : this()
	{
		DataContext = viewModel;
	}

}
