using Avalonia.Controls;
using Insider.ViewModels.Cloud;

namespace Insider.Views.Cloud;

public partial class SqlServerView : UserControl
{
    public SqlServerView()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Chains to the parameterless constructor, so the markup is loaded before the view model
    /// becomes DataContext.
    /// </summary>
    public SqlServerView(SqlServerViewModel viewModel) : this()
    {
        DataContext = viewModel;
    }
}
