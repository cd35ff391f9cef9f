using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace Insider.Journal.Views.CRM
{
	/// <summary>
	/// Журнал клиентов
	/// </summary>
	public partial class ClientJournalGridView : UserControl
	{
		public ClientJournalGridView()
		{
			InitializeComponent();
		}
		
		/// <summary>
		/// Loads the compiled XAML; without it the grid and its bindings never appear.
		/// </summary>
		private void InitializeComponent()
		{
			AvaloniaXamlLoader.Load(this);
		}
	}
}
