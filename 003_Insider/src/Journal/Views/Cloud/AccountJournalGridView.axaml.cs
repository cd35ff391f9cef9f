using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Avalonia.Data;

namespace Insider.Journal.Views.Cloud
{
	public partial class AccountJournalGridView : UserControl
	{
		/// <summary>
		/// The grid markup binds its rows to Items taken from the inherited DataContext.
		/// </summary>
		public AccountJournalGridView()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			AvaloniaXamlLoader.Load(this);
		}
	}
}
