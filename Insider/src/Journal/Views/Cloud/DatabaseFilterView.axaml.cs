/*
 * Avalonia control code-behind that loads its markup and can bind a filter view model.
 */
using Avalonia.Controls;

namespace Insider.Journal.Views.Cloud;

public partial class DatabaseFilterView : UserControl
{
    public DatabaseFilterView()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Chaining to the parameterless constructor runs InitializeComponent before DataContext is
    /// assigned.
    /// </summary>
    public DatabaseFilterView(ViewModels.Cloud.DatabaseFilterViewModel viewModel) : this()
    {
        DataContext = viewModel;
    }
}
