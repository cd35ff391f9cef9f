/*
 * Avalonia user control whose constructor only loads its paired XAML layout.
 */
using Avalonia.Controls;

namespace Insider.Journal.Views.CRM {
	public partial class SerialNumberJournalGridView : UserControl {
		public SerialNumberJournalGridView()
		{
			// Builds the controls declared in the markup before any use.
			InitializeComponent();
		}
	}
}
