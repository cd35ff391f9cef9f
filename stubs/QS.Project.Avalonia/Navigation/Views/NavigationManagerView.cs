// Stand-in for QS.Navigation.Views.NavigationManagerView: the pages of its AvaloniaNavigationManager (DataContext) as closable tabs.
using System;
using System.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Layout;

namespace QS.Navigation.Views
{
	public class NavigationManagerView : UserControl
	{
		readonly TabControl tabs = new TabControl();

		public NavigationManagerView()
		{
			Content = tabs;
			DataContextChanged += (s, e) => {
				if(DataContext is AvaloniaNavigationManager manager)
					manager.TabHost = this;
			};
		}

		internal void Add(IPage page, Control content, Action close)
		{
			var closeButton = new Button { Content = "✕", Padding = new Thickness(4, 0), Classes = { "quiet" } };
			closeButton.Click += (s, e) => close();
			var title = new TextBlock { VerticalAlignment = VerticalAlignment.Center, [!TextBlock.TextProperty] = new Binding("Title") { Source = page.ViewModel } };
			var item = new TabItem { Tag = page, Content = content, FontSize = 14,
				Header = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 6, Children = { title, closeButton } } };
			tabs.Items.Add(item);
			tabs.SelectedItem = item;
		}

		/// <summary>Removes the page's tab and returns to the opener's tab, if any.</summary>
		internal void Remove(IPage page, IPage master)
		{
			var item = tabs.Items.OfType<TabItem>().FirstOrDefault(t => t.Tag == page);
			if(item != null)
				tabs.Items.Remove(item);
			var masterItem = tabs.Items.OfType<TabItem>().FirstOrDefault(t => t.Tag == master && master != null);
			if(masterItem != null)
				tabs.SelectedItem = masterItem;
		}
	}
}
