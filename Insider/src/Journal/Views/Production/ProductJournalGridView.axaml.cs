using Avalonia.Controls;

namespace Insider.Journal.Views.Production
{
    public partial class ProductJournalGridView : UserControl
    {
        public ProductJournalGridView()
        {
            InitializeComponent();
        }

    }
}
