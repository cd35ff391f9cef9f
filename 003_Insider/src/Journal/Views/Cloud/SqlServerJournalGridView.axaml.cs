using Avalonia.Controls;

namespace Insider.Journal.Views.Cloud
{
	public partial class SqlServerJournalGridView : UserControl
	{
		/// <summary>
		/// Builds the grid from the paired AXAML; its x:DataType expects a SqlServerJournalNode
		/// data context exposing Rows.
		/// </summary>
		public SqlServerJournalGridView()
		{
			this.InitializeComponent();
		}
		
		private void InitializeComponent()
		{
			Avalonia.Markup.Xaml.AvaloniaXamlLoader.Load(this);
		}
	}
}
