/*
 * Avalonia control whose XAML layout is loaded at construction, optionally bound to a sessions
 * filter view model.
 */
using Avalonia.Controls;
using Insider.Journal.ViewModels.Cloud;

namespace Insider.Journal.Views.Cloud
{
    public partial class SessionsFilterView : UserControl
    {
        public SessionsFilterView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Chains to the parameterless constructor, so the layout is loaded before the view model
        /// becomes the data context.
        /// </summary>
        public SessionsFilterView(SessionsFilterViewModel viewModel) : this()
        {
            DataContext = viewModel;
        }
    }
}
