// Stand-in for QS.Views.Control.EntityEntryView: the chosen entity's title with autocomplete, and buttons choose / clear / open.
using System;
using System.Linq;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using QS.ViewModels.Control.EEVM;

namespace QS.Views.Control
{
	public class EntityEntryView : UserControl
	{
		public static readonly StyledProperty<IEntityEntryViewModel> ViewModelProperty = AvaloniaProperty.Register<EntityEntryView, IEntityEntryViewModel>(nameof(ViewModel));
		public IEntityEntryViewModel ViewModel { get => GetValue(ViewModelProperty); set => SetValue(ViewModelProperty, value); }

		readonly Grid root = new Grid { ColumnDefinitions = new ColumnDefinitions("*,Auto,Auto,Auto"), MinWidth = 200 };
		readonly AutoCompleteBox text = new AutoCompleteBox { FilterMode = AutoCompleteFilterMode.None, MinimumPopulateDelay = TimeSpan.FromMilliseconds(300) };

		public EntityEntryView()
		{
			text.AsyncPopulator = async (search, cancel) => {
				var viewModel = ViewModel;
				if(viewModel == null || search == viewModel.EntityTitle)
					return Enumerable.Empty<object>();
				return await Task.Run(() => viewModel.Autocomplete(search), cancel);
			};
			text.SelectionChanged += (s, e) => {
				if(text.SelectedItem is EntityEntryItem item)
					ViewModel?.Select(item);
			};
			text.LostFocus += (s, e) => ShowTitle();
			text[!IsEnabledProperty] = new Binding(nameof(IEntityEntryViewModel.IsEditable));
			root.Children.Add(text);
			AddButton("…", nameof(IEntityEntryViewModel.ChooseCommand), "Выбрать из журнала", 1);
			AddButton("✕", nameof(IEntityEntryViewModel.ClearCommand), "Очистить", 2);
			AddButton("↗", nameof(IEntityEntryViewModel.OpenCommand), "Открыть", 3);
			Content = root;
		}

		void AddButton(string content, string command, string tip, int column)
		{
			var button = new Button { Content = content, Margin = new Thickness(2, 0, 0, 0), Classes = { "icon" }, [!Button.CommandProperty] = new Binding(command) };
			ToolTip.SetTip(button, tip);
			Grid.SetColumn(button, column);
			root.Children.Add(button);
		}

		void ShowTitle() => text.Text = ViewModel?.EntityTitle;

		void ViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			if(e.PropertyName == nameof(IEntityEntryViewModel.EntityTitle))
				ShowTitle();
		}

		protected override void OnPropertyChanged(AvaloniaPropertyChangedEventArgs change)
		{
			base.OnPropertyChanged(change);
			if(change.Property != ViewModelProperty)
				return;
			if(change.OldValue is IEntityEntryViewModel old)
				old.PropertyChanged -= ViewModel_PropertyChanged;
			if(ViewModel != null)
				ViewModel.PropertyChanged += ViewModel_PropertyChanged;
			root.DataContext = ViewModel;
			ShowTitle();
		}
	}
}
