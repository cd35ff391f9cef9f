using Avalonia.Controls;

namespace Insider.Journal.Views.Cloud
{
	public partial class SessionsJournalGridView : UserControl
	{
		/// <summary>
		/// Builds the grid from the paired AXAML; its x:DataType expects a SessionsJournalNode data
		/// context exposing Rows.
		/// </summary>
		public SessionsJournalGridView()
		{
			this.InitializeComponent();
		}
		
		private void InitializeComponent()
		{
			Avalonia.Markup.Xaml.AvaloniaXamlLoader.Load(this);
		}
	}
}
