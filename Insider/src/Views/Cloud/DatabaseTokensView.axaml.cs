/*
 * Code-behind for a user control that copies the selected token's text from its view model to the
 * system clipboard.
 */
using System;
using Avalonia.Controls;
using Avalonia.Input.Platform;
using Avalonia.Interactivity;
using Insider.ViewModels.Cloud;

namespace Insider.Views.Cloud
{
	public partial class DatabaseTokensView : UserControl
	{
		public DatabaseTokensView()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Chaining to the parameterless constructor runs InitializeComponent before the view model
		/// is assigned.
		/// </summary>
		public DatabaseTokensView(DatabaseTokensViewModel viewModel) : this() {
			DataContext = viewModel;
		}

		private async void OnCopyClicked(object sender, RoutedEventArgs e)
		{
			string token = (DataContext as DatabaseTokensViewModel)?.SelectedToken?.Token;
			var clipboard = TopLevel.GetTopLevel(this)?.Clipboard;
			// Copying is skipped silently when there is no view model, no selected token, or no
			// clipboard on the hosting top level.
			if (token != null && clipboard != null)
			{
				await clipboard.SetTextAsync(token);
			}
		}
	}
}
