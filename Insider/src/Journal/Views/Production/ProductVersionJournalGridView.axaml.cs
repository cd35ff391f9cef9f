/*
 * Avalonia user control code-behind whose constructor only loads its XAML-defined content.
 */
using Avalonia.Controls;

namespace Insider.Journal.Views.Production
{
	public partial class ProductVersionJournalGridView : UserControl
	{
		public ProductVersionJournalGridView()
		{
			InitializeComponent();
		}

	}
}
