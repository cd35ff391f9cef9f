/*
 * Avalonia user control that loads its XAML layout and can take a ProductViewModel as its binding
 * source.
 */
using Avalonia.Controls;
using Insider.ViewModels.Production;

namespace Insider.Views.Production
{

    [System.Diagnostics.CodeAnalysis.SuppressMessage("Performance", "CA1822:Пометьте члены как статические", Justification = "<Ожидание>")]
    public partial class ProductView : UserControl
    {
        public ProductView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Chaining to this() builds the controls first, so setting DataContext afterwards binds
        /// them to the given view model.
        /// </summary>
        public ProductView(ProductViewModel viewModel) : this()
        {
            DataContext = viewModel;
            
        }

    }
}
