// Stand-in for QS.Dialog's Avalonia services: message boxes (work without a container) and the clipboard.
using System.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Input.Platform;
using Avalonia.Layout;
using Avalonia.Threading;

namespace QS.Dialog
{
	public class AvaloniaInteractiveMessage : IInteractiveService
	{
		/// <summary>Shows the box modal to the active window without holding the caller (it may be inside a layout pass);
		/// with no window shown yet (a start error) it waits until the box is closed.</summary>
		public void ShowMessage(ImportanceLevel level, string message, string title = null)
		{
			title ??= level == ImportanceLevel.Error ? "Ошибка" : level == ImportanceLevel.Warning ? "Предупреждение" : "Информация";
			if(!Dispatcher.UIThread.CheckAccess()) {
				Dispatcher.UIThread.Post(() => ShowMessage(level, message, title));
				return;
			}
			var owner = AvaloniaWindows.Owner();
			if(owner != null && owner.IsVisible)
				Box(title, message, _ => { }, "OK").ShowDialog(owner);
			else
				Ask(title, message, "OK");
		}

		public bool Question(string message, string title = null) => Ask(title ?? "Вопрос", message, "Да", "Нет");

		/// <summary>Shows a modal box and waits for it; true when the first button was pressed.</summary>
		static bool Ask(string title, string message, params string[] answers)
		{
			if(!Dispatcher.UIThread.CheckAccess())
				return Dispatcher.UIThread.Invoke(() => Ask(title, message, answers));
			bool result = false;
			AvaloniaWindows.RunModal(Box(title, message, first => result = first, answers));
			return result;
		}

		/// <summary>The box; a button tells answered whether it is the first one, then closes the box.</summary>
		static Window Box(string title, string message, System.Action<bool> answered, params string[] answers)
		{
			var window = new Window { Title = title, SizeToContent = SizeToContent.WidthAndHeight, CanResize = false, ShowInTaskbar = false, WindowStartupLocation = WindowStartupLocation.CenterOwner };
			var buttons = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 6, HorizontalAlignment = HorizontalAlignment.Right };
			foreach(var answer in answers) {
				var button = new Button { Content = answer, MinWidth = 80, HorizontalContentAlignment = HorizontalAlignment.Center };
				bool first = answer == answers[0];
				button.Click += (s, e) => { answered(first); window.Close(); };
				buttons.Children.Add(button);
			}
			window.Content = new StackPanel { Margin = new Thickness(16), Spacing = 16, Children = {
				new SelectableTextBlock { Text = message, TextWrapping = Avalonia.Media.TextWrapping.Wrap, MaxWidth = 520 }, buttons } };
			return window;
		}
	}

	public class AvaloniaClipboardService : IClipboardService
	{
		public void SetText(string text) => AvaloniaWindows.Owner()?.Clipboard?.SetTextAsync(text);
	}

	static class AvaloniaWindows
	{
		/// <summary>The active window, else the desktop main window.</summary>
		public static Window Owner()
		{
			var desktop = Application.Current?.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime;
			return desktop?.Windows.FirstOrDefault(w => w.IsActive) ?? desktop?.MainWindow;
		}

		/// <summary>Shows the window modally and returns when it is closed.</summary>
		public static void RunModal(Window window)
		{
			var frame = new DispatcherFrame();
			window.Closed += (s, e) => frame.Continue = false;
			var owner = Owner();
			if(owner != null && owner.IsVisible)
				window.ShowDialog(owner);
			else
				window.Show();
			Dispatcher.UIThread.PushFrame(frame);
		}
	}
}
