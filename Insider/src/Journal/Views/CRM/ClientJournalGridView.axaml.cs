/*
 * Avalonia user control that loads its layout from its XAML markup when constructed.
 */
using Avalonia.Controls;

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
		
	}
}
