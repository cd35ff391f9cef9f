// Stand-in for QS.Views.Control.ChoiceListView: a check list of the view model's Items (each with Title and Selected) and "select all".
using System.Collections;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Data;

namespace QS.Views.Control
{
	public class ChoiceListView : UserControl
	{
		public static readonly StyledProperty<object> ViewModelProperty = AvaloniaProperty.Register<ChoiceListView, object>(nameof(ViewModel));
		public object ViewModel { get => GetValue(ViewModelProperty); set => SetValue(ViewModelProperty, value); }

		readonly ItemsControl items = new ItemsControl {
			ItemTemplate = new FuncDataTemplate<object>((item, scope) => new CheckBox {
				[!CheckBox.IsCheckedProperty] = new Binding("Selected"),
				[!ContentProperty] = new Binding("Title")
			})
		};

		public ChoiceListView()
		{
			var all = new CheckBox { Content = "Выбрать все" };
			all.IsCheckedChanged += (s, e) => {
				foreach(var item in (items.ItemsSource as IEnumerable) ?? new object[0])
					item.GetType().GetProperty("Selected")?.SetValue(item, all.IsChecked == true);
			};
			items[!ItemsControl.ItemsSourceProperty] = new Binding("ViewModel.Items") { Source = this };
			Content = new StackPanel { Spacing = 4, Children = { all, items } };
		}
	}
}
