// Stand-in for QS.Journal.Views: the journal page (filter, search, buttons, the journal's grid view) and its parts.
using System.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.VisualTree;
using QS.Journal.Actions;
using QS.Journal.Search;
using QS.Navigation;
using QS.Project.Journal;

namespace QS.Journal.Views
{
	/// <summary>Filter view and grid view are found by name convention (…FilterView, …JournalGridView with its "dataGrid").</summary>
	public class JournalView : UserControl, ISelfScrollingView
	{
		public JournalView(IJournalViewModel viewModel, IAvaloniaViewResolver resolver, AvaloniaViewResolver conventions)
		{
			DataContext = viewModel;
			var filter = new ContentControl();
			var buttons = new ContentControl { VerticalAlignment = VerticalAlignment.Center };
			void Update()
			{
				filter.Content = viewModel.JournalFilter == null ? null : conventions.Resolve(viewModel.JournalFilter);
				buttons.Content = viewModel.ButtonActionsViewModel == null ? null : resolver.Resolve(viewModel.ButtonActionsViewModel);
			}
			Update();
			var grid = conventions.Resolve(viewModel) ?? new TextBlock { Text = "Нет представления таблицы для " + viewModel.GetType().FullName };
			var dataGrid = grid.FindNameScope()?.Find<DataGrid>("dataGrid");
			if(dataGrid != null) {
				void SetSelectionMode() => dataGrid.SelectionMode = viewModel.TableSelectionMode == JournalSelectionMode.Multiple ? DataGridSelectionMode.Extended : DataGridSelectionMode.Single;
				SetSelectionMode();
				viewModel.PropertyChanged += (s, e) => {
					if(e.PropertyName == nameof(IJournalViewModel.TableSelectionMode))
						SetSelectionMode();
				};
				dataGrid.SelectionChanged += (s, e) => viewModel.SelectedItems = dataGrid.SelectedItems.Cast<object>().ToArray();
				dataGrid.DoubleTapped += (s, e) => {
					var row = (e.Source as Visual)?.FindAncestorOfType<DataGridRow>(true);
					if(row?.DataContext != null)
						viewModel.RowActivated(row.DataContext);
				};
				if(viewModel.PopupActionsList.Count > 0)
					dataGrid.ContextFlyout = new MenuFlyout { ItemsSource = viewModel.PopupActionsList.Select(MenuItemFor).ToList() };
			}
			viewModel.PropertyChanged += (s, e) => {
				if(e.PropertyName == nameof(IJournalViewModel.JournalFilter) || e.PropertyName == nameof(IJournalViewModel.ButtonActionsViewModel))
					Update();
			};
			var top = new DockPanel { Margin = new Thickness(4) };
			var search = resolver.Resolve(viewModel.Search);
			DockPanel.SetDock(search, Dock.Right);
			top.Children.Add(search);
			top.Children.Add(buttons);
			var panel = new DockPanel();
			DockPanel.SetDock(filter, Dock.Top);
			DockPanel.SetDock(top, Dock.Top);
			panel.Children.Add(filter);
			panel.Children.Add(top);
			panel.Children.Add(grid);
			Content = panel;
		}

		internal static MenuItem MenuItemFor(JournalAction action)
		{
			var item = new MenuItem { DataContext = action, Command = action.ExecuteCommand,
				[!MenuItem.HeaderProperty] = new Binding(nameof(JournalAction.Title)),
				[!IsVisibleProperty] = new Binding(nameof(JournalAction.Visible)) };
			foreach(var child in action.ChildActionsList)
				item.Items.Add(MenuItemFor(child));
			return item;
		}
	}

	public class SearchView : UserControl
	{
		public SearchView(SearchViewModel viewModel)
		{
			DataContext = viewModel;
			Content = new TextBox { Watermark = "Поиск", MinWidth = 220, [!TextBox.TextProperty] = new Binding(nameof(SearchViewModel.SearchText)) { Mode = BindingMode.TwoWay } };
		}
	}

	/// <summary>A button per action (Title, Sensitive through its command, Visible); child actions drop down.</summary>
	public class ButtonJournalActionsView : UserControl
	{
		public ButtonJournalActionsView(IButtonJournalActionsViewModel viewModel)
		{
			DataContext = viewModel;
			Content = new ItemsControl {
				ItemsSource = viewModel.Actions,
				ItemsPanel = new FuncTemplate<Panel>(() => new WrapPanel()),
				ItemTemplate = new FuncDataTemplate<JournalAction>((action, scope) => {
					var button = new Button { Margin = new Thickness(0, 0, 4, 0), Command = action.ExecuteCommand,
						[!ContentProperty] = new Binding(nameof(JournalAction.Title)),
						[!IsVisibleProperty] = new Binding(nameof(JournalAction.Visible)) };
					if(action.ChildActionsList.Count > 0)
						button.Flyout = new MenuFlyout { ItemsSource = action.ChildActionsList.Select(JournalView.MenuItemFor).ToList() };
					return button;
				})
			};
		}
	}
}
