// Stand-in for QS.Dialog.ViewModels.ProgressWindowViewModel: the state of a progress window (bar and text).
using QS.Navigation;
using QS.ViewModels.Dialog;

namespace QS.Dialog.ViewModels
{
	/// <summary>A modal window with a bar (Value of Maximum) and a text, driven by ModalProgressCreator.</summary>
	public class ProgressWindowViewModel : WindowDialogViewModelBase
	{
		public ProgressWindowViewModel(INavigationManager navigation) : base(navigation)
		{
			Title = "Выполнение";
			IsModal = true;
		}

		int maximum;
		public virtual int Maximum {
			get => maximum;
			set => SetField(ref maximum, value);
		}

		int value;
		public virtual int Value {
			get => value;
			set => SetField(ref this.value, value);
		}

		string text;
		public virtual string Text {
			get => text;
			set => SetField(ref text, value);
		}
	}
}
