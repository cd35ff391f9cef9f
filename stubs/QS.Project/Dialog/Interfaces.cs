// Stand-in for QS.Dialog's service interfaces (questions, messages, clipboard).
namespace QS.Dialog
{
	public enum ImportanceLevel { Info, Warning, Error }

	public interface IInteractiveService
	{
		/// <summary>Yes/No question; true only for Yes.</summary>
		bool Question(string message, string title = null);
		void ShowMessage(ImportanceLevel level, string message, string title = null);
	}

	public interface IClipboardService
	{
		void SetText(string text);
	}
}
