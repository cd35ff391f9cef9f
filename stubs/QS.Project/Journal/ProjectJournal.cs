// Stand-in for QS.Project.Journal: journal filters, selection mode and result, and journal actions.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using QS.Commands;
using QS.DomainModel.Entity;
using QS.DomainModel.UoW;
using QS.Journal;
using QS.ViewModels;

namespace QS.Project.Journal
{
	public enum JournalSelectionMode { None, Single, Multiple }

	public class JournalSelectedEventArgs : EventArgs
	{
		public JournalSelectedEventArgs(object[] selectedObjects) { SelectedObjects = selectedObjects; }
		/// <summary>The chosen journal nodes (rows).</summary>
		public object[] SelectedObjects { get; }
	}

	/// <summary>A journal filter: every PropertyChanged reloads the journal.</summary>
	public interface IJournalFilterViewModel : INotifyPropertyChanged { }

	/// <summary>Base of journal filters; resolved by the journal with TypedParameter(typeof(IJournalViewModel), journal). Has its own unit of work.</summary>
	public abstract class JournalFilterViewModelBase<TFilter> : ViewModelBase, IJournalFilterViewModel, IDisposable
		where TFilter : JournalFilterViewModelBase<TFilter>
	{
		protected JournalFilterViewModelBase(IJournalViewModel journalViewModel, IUnitOfWorkFactory unitOfWorkFactory = null)
		{
			UoW = unitOfWorkFactory?.Create();
		}

		public IUnitOfWork UoW { get; }

		public void Dispose() => UoW?.Dispose();
	}

	/// <summary>
	/// A journal button or popup item on the journal's selection (the nodes). The journal passes every selection change
	/// to <see cref="SelectionChanged"/>; Title, Sensitive and Visible are then re-read (PropertyChanged), and ExecuteCommand
	/// runs the action on that selection.
	/// </summary>
	public class JournalAction : PropertyChangedBase
	{
		readonly Func<object[], string> title;
		readonly Func<object[], bool> sensitive, visible;
		readonly Action<object[]> execute;
		object[] selected = new object[0];

		/// <summary>Without execute it only groups ChildActionsList.</summary>
		public JournalAction(string title, Func<object[], bool> sensitive, Func<object[], bool> visible, Action<object[]> execute = null)
			: this(s => title, sensitive, visible, execute) { }

		protected JournalAction(Func<object[], string> title, Func<object[], bool> sensitive, Func<object[], bool> visible, Action<object[]> execute)
		{
			this.title = title;
			this.sensitive = sensitive;
			this.visible = visible;
			this.execute = execute;
			ExecuteCommand = new DelegateCommand(Execute, () => Sensitive);
		}

		public string Title => title(selected);
		public bool Sensitive => sensitive?.Invoke(selected) ?? true;
		public bool Visible => visible?.Invoke(selected) ?? true;
		public List<JournalAction> ChildActionsList { get; } = new List<JournalAction>();
		public DelegateCommand ExecuteCommand { get; }

		public void Execute()
		{
			if(Sensitive)
				execute?.Invoke(selected);
		}

		public void SelectionChanged(object[] selectedNodes)
		{
			selected = selectedNodes ?? new object[0];
			OnPropertyChanged(nameof(Title));
			OnPropertyChanged(nameof(Sensitive));
			OnPropertyChanged(nameof(Visible));
			ExecuteCommand.RaiseCanExecuteChanged();
			foreach(var child in ChildActionsList)
				child.SelectionChanged(selected);
		}
	}
}
