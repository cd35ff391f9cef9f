using Avalonia.Controls;
using Insider.Journal.ViewModels.Production;

namespace Insider.Journal.Views.Production
{
    public partial class ProductVersionFilterView : UserControl
    {
        public ProductVersionFilterView()
        {
            InitializeComponent();
        }

        public ProductVersionFilterView (ProductVersionFilterViewModel viewModel): this()
        {
            DataContext = viewModel;
        }

    }
}
