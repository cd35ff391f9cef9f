using Avalonia.Controls;
using Insider.ViewModels.Cloud;

namespace Insider.Views.Cloud {
	public partial class DatabaseLogoView : UserControl {
		public DatabaseLogoView() {
			InitializeComponent();
		}

		public DatabaseLogoView(DatabaseLogoViewModel viewModel) : this() {
			DataContext = viewModel;
		}

		/// <summary>
		/// The stored logo is downloaded when the view is shown.
		/// </summary>
		protected override void OnAttachedToVisualTree(Avalonia.VisualTreeAttachmentEventArgs e) {
			base.OnAttachedToVisualTree(e);
			(DataContext as DatabaseLogoViewModel)?.LoadCommand.Execute(null);
		}
	}
}
