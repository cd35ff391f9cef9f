/*
 * Avalonia view whose code only loads its XAML-declared layout.
 */
using Avalonia.Controls;
using QS.Navigation;

namespace BRAVEBEX.Updater.App.Views;

public partial class NewVersionView : UserControl, ISelfScrollingView
{
	public NewVersionView()
	{
		// Must run first so the controls declared in XAML exist.
		InitializeComponent();
	}
}
