/*
 * Avalonia control code-behind that only loads its markup and sets no DataContext itself.
 */
using Avalonia.Controls;

namespace Insider.Journal.Views.Cloud;

public partial class DatabaseJournalGridView : UserControl
{
	public DatabaseJournalGridView()
	{
		InitializeComponent();
	}
}
