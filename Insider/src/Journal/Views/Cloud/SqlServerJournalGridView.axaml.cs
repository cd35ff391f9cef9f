using Avalonia.Controls;

namespace Insider.Journal.Views.Cloud
{
	public partial class SqlServerJournalGridView : UserControl
	{
		/// <summary>
		/// Builds the grid from the paired AXAML; its x:DataType expects a SqlServerJournalViewModel
		/// data context exposing Items.
		/// </summary>
		public SqlServerJournalGridView()
		{
			this.InitializeComponent();
		}
	}
}
