using System.CodeDom.Compiler;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using BRAVEBEX.Launcher.ViewModels.PageViewModels;

namespace BRAVEBEX.Launcher.Views.Pages;

public partial class BaseManagementView : UserControl
{
	public BaseManagementView (BaseManagementVM viewModel)
	{
        InitializeComponent ();
        DataContext = viewModel;
    }

    #region Avalonia generated code
    [GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "12.1.3.0")]
    [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    public void InitializeComponent(bool loadXaml = true)
    {

        if (loadXaml)
        {
            AvaloniaXamlLoader.Load(this);
        }

        var nameScope = this.FindNameScope();
        databases = nameScope?.Find<global::Avalonia.Controls.ListBox>("databases")!;
    }

    #pragma warning disable CS8618, CS0169, CS0649
    [GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "12.1.3.0")]
    internal global::Avalonia.Controls.ListBox databases;
    #endregion
    #pragma warning restore CS8618, CS0169, CS0649
}
