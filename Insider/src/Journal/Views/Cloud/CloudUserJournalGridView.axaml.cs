/*
 * Avalonia user control whose constructor loads the layout from its paired XAML markup.
 */
using Avalonia.Controls;

namespace Insider.Journal.Views.Cloud
{
	public partial class CloudUserJournalGridView : UserControl
	{
		public CloudUserJournalGridView()
		{
			InitializeComponent();
		}

	}
}
