// Stand-in for QS.Dialog.ModalProgressCreator: a progress window for a long operation, shown through the navigation manager.
using QS.Dialog.ViewModels;
using QS.Navigation;

namespace QS.Dialog
{
	/// <summary>Start opens a ProgressWindowViewModel (a modal window), Add advances it, Close closes it.</summary>
	public class ModalProgressCreator
	{
		readonly INavigationManager navigation;
		ProgressWindowViewModel progress;

		public ModalProgressCreator(INavigationManager navigation) { this.navigation = navigation; }

		public void Start(int maxValue, string text = null)
		{
			Close();
			progress = navigation.OpenViewModel<ProgressWindowViewModel>()?.ViewModel;
			if(progress == null)
				return;
			progress.Maximum = maxValue;
			progress.Value = 0;
			progress.Text = text;
		}

		public void Add(int addValue = 1, string text = null)
		{
			if(progress == null)
				return;
			progress.Value += addValue;
			if(text != null)
				progress.Text = text;
		}

		public void Close()
		{
			progress?.Close(false, CloseSource.Self);
			progress = null;
		}
	}
}
