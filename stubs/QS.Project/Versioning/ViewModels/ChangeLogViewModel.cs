// Stand-in for QS.Project.Versioning.ViewModels.ChangeLogViewModel: the change log shipped beside the program.
using System;
using System.IO;
using QS.Navigation;
using QS.ViewModels.Dialog;

namespace QS.Project.Versioning.ViewModels
{
	/// <summary>"Что нового?": Text is the file changes.md of the program's folder (markdown, shown as text).</summary>
	public class ChangeLogViewModel : DialogViewModelBase
	{
		public ChangeLogViewModel(INavigationManager navigation) : base(navigation)
		{
			Title = "Что нового?";
			var file = Path.Combine(AppContext.BaseDirectory, "changes.md");
			Text = File.Exists(file) ? File.ReadAllText(file) : "Список изменений не найден.";
		}

		public string Text { get; }
	}
}
