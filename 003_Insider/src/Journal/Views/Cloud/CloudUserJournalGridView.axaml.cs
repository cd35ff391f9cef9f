using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace Insider.Journal.Views.Cloud
{
	/// <summary>
	/// Code-behind only loads the XAML; grid columns and bindings live there.
	/// </summary>
	public class CloudUserJournalGridView : UserControl
	{
		public CloudUserJournalGridView()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Load is required to build the grid from XAML.
		/// </summary>
		private void InitializeComponent()
		{
			AvaloniaXamlLoader.Load(this);
		}
	}
}
