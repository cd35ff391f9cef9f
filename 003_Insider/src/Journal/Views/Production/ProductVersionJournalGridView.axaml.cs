using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace Insider.Journal.Views.Production
{
	public partial class ProductVersionJournalGridView : UserControl
	{
		/// <summary>
		/// Code-behind only loads markup; columns and bindings live in the paired XAML.
		/// </summary>
		public ProductVersionJournalGridView()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Load must run before any named control like dataGrid is accessed.
		/// </summary>
		private void InitializeComponent()
		{
			AvaloniaXamlLoader.Load(this);
		}
	}
}
