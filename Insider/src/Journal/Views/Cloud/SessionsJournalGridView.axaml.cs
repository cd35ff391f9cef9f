using Avalonia.Controls;

namespace Insider.Journal.Views.Cloud
{
	public partial class SessionsJournalGridView : UserControl
	{
		/// <summary>
		/// Builds the grid from the paired AXAML; its x:DataType expects a SessionsJournalViewModel data
		/// context exposing Items.
		/// </summary>
		public SessionsJournalGridView()
		{
			this.InitializeComponent();
		}
	}
}
