using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Insider.Journal.ViewModels.Production;

namespace Insider.Journal.Views.Production
{
    public class ProductVersionFilterView : UserControl
    {
        public ProductVersionFilterView()
        {
            InitializeComponent();
        }

        public ProductVersionFilterView (ProductVersionFilterViewModel viewModel): this()
        {
            DataContext = viewModel;
        }
        
        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }

        [GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "12.1.3.0")]
        [ExcludeFromCodeCoverage]
        public void InitializeComponent(bool loadXaml = true)
        {
            if (loadXaml)
            {
                AvaloniaXamlLoader.Load(this);
            }
        }
    }
}
