/*
 * Displays product email tokens. The view model passed to the second constructor becomes the
 * DataContext, and once the control loads, that view model is told to load; nothing happens when
 * the DataContext is null or another type.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;
using Insider.ViewModels.Production;

namespace Insider.Views.Production
{
	public partial class ProductEmailTokensView : UserControl
	{
		public ProductEmailTokensView()
		{
			InitializeComponent();
		}

		public ProductEmailTokensView(ProductEmailTokensViewModel viewModel) : this()
		{
			DataContext = viewModel;
		}

		protected override void OnLoaded(RoutedEventArgs e)
		{
			base.OnLoaded(e);
			(DataContext as ProductEmailTokensViewModel)?.Load();
		}
	}
}
