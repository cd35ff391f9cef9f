// Stand-in for QS.Journal.Actions: the journal's button bar and its typed actions.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using QS.Project.Journal;

namespace QS.Journal.Actions
{
	/// <summary>The journal's buttons: bind Actions (Title, Sensitive, Visible, ExecuteCommand, ChildActionsList of each).</summary>
	public interface IButtonJournalActionsViewModel
	{
		ObservableCollection<JournalAction> Actions { get; }
	}

	public class ButtonJournalActionsViewModel<TNode> : IButtonJournalActionsViewModel
	{
		public ObservableCollection<JournalAction> Actions { get; } = new ObservableCollection<JournalAction>();

		public void AddAction(JournalAction<TNode> action) => Actions.Add(action);

		public void AddAction(string title, Action<IEnumerable<TNode>> execute, Func<IEnumerable<TNode>, bool> sensitive, Func<IEnumerable<TNode>, bool> visible = null)
			=> Actions.Add(new JournalAction<TNode>(title, execute, sensitive, visible));

		internal void SelectionChanged(object[] selected)
		{
			foreach(var action in Actions)
				action.SelectionChanged(selected);
		}
	}

	/// <summary>A journal action whose delegates get the selected nodes typed.</summary>
	public class JournalAction<TNode> : JournalAction
	{
		public JournalAction(string title, Action<IEnumerable<TNode>> execute, Func<IEnumerable<TNode>, bool> sensitive, Func<IEnumerable<TNode>, bool> visible = null)
			: this(s => title, execute, sensitive, visible) { }

		public JournalAction(Func<IEnumerable<TNode>, string> titleFunc, Action<IEnumerable<TNode>> execute, Func<IEnumerable<TNode>, bool> sensitive, Func<IEnumerable<TNode>, bool> visible = null)
			: base(s => titleFunc(Nodes(s)),
				sensitive == null ? null : s => sensitive(Nodes(s)),
				visible == null ? null : s => visible(Nodes(s)),
				execute == null ? null : s => execute(Nodes(s))) { }

		static TNode[] Nodes(object[] selected) => selected.OfType<TNode>().ToArray();
	}
}
