using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Insider.ViewModels.Production;

namespace Insider.Views.Production
{

    [System.Diagnostics.CodeAnalysis.SuppressMessage("Performance", "CA1822:Пометьте члены как статические", Justification = "<Ожидание>")]
    public class ProductView : UserControl
    {
        public ProductView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Runtime path: the container supplies the view model; the parameterless constructor still
        /// loads the XAML first, so DataContext is set on an already built tree.
        /// </summary>
        public ProductView(ProductViewModel viewModel) : this()
        {
            DataContext = viewModel;
            
        }

        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }

        /// <summary>
        /// Mirrors the private loader; calling both would load the XAML twice.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "12.1.3.0")]
        [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverageAttribute]
        public void InitializeComponent(bool loadXaml = true)
        {
            if (loadXaml)
            {
                AvaloniaXamlLoader.Load(this);
            }
        }
    }
}
