/*
 * Code-behind of the report window: each button acts on the ErrorReportViewModel taken from
 * DataContext, so DataContext must hold one before a button is pressed.
 */
using Avalonia.Controls;
using Avalonia.Input.Platform;
using Avalonia.Interactivity;

namespace BRAVEBEX.ErrorReporting
{
	public partial class ErrorReportWindow : Window
	{
		public ErrorReportWindow()
		{
			InitializeComponent();
		}

		private ErrorReportViewModel ViewModel => (ErrorReportViewModel)DataContext;

		private void OnSend(object sender, RoutedEventArgs e)
		{
			// A failed send keeps the window open so the report can still be copied.
			if(ViewModel.Submit(ReportType.Error))
				Close();
			else
				status.Text = "Не удалось отправить отчёт. Скопируйте его и передайте разработчикам.";
		}

		private async void OnCopy(object sender, RoutedEventArgs e)
		{
			if(Clipboard != null)
				await Clipboard.SetTextAsync(ViewModel.CopyText);
		}

		private void OnClose(object sender, RoutedEventArgs e) => Close();
	}
}
