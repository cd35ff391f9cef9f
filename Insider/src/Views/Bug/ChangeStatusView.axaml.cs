/*
 * Avalonia user control whose constructors load its markup and, when given one, set a view model
 * as its data context.
 */
using Avalonia.Controls;
using Insider.ViewModels.Bug;

namespace Insider.Views.Bug
{
    public partial class ChangeStatusView : UserControl
    {
        public ChangeStatusView()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Chaining to this() loads the markup first, so DataContext is assigned only after the
        /// controls exist.
        /// </summary>
        public ChangeStatusView(ChangeStatusViewModel viewModel) : this()
        {
            DataContext = viewModel;
        }
        
    }
}
