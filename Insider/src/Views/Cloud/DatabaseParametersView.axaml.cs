/*
 * Avalonia control that takes a database-parameters view model as its data context and runs that
 * model's load command once the control enters the visual tree.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Media;
using Insider.ViewModels.Cloud;

namespace Insider.Views.Cloud {
	public partial class DatabaseParametersView : UserControl {
		public DatabaseParametersView() {
			InitializeComponent();
		}

		public DatabaseParametersView(DatabaseParametersViewModel viewModel) : this()
		{
			DataContext = viewModel;
		}

		/// <summary>
		/// Loading runs on every attach; any other or null DataContext is skipped.
		/// </summary>
		protected override void OnAttachedToVisualTree(Avalonia.VisualTreeAttachmentEventArgs e) {
			base.OnAttachedToVisualTree(e);
			(DataContext as DatabaseParametersViewModel)?.LoadCommand.Execute(null);
		}
	}
}
