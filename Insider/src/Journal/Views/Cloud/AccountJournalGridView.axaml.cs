/*
 * Avalonia control code-behind; its constructor just loads the layout declared in markup.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;

namespace Insider.Journal.Views.Cloud
{
	public partial class AccountJournalGridView : UserControl
	{
		public AccountJournalGridView()
		{
			InitializeComponent();
		}

	}
}
