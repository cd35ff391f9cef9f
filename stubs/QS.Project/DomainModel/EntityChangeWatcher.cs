// Stand-in for QS.DomainModel.NotifyChange: tells subscribers which entity types a commit changed.
using System;
using System.Collections.Generic;
using System.Linq;

namespace QS.DomainModel.NotifyChange
{
	/// <summary>
	/// Journals subscribe here to reload after a commit.
	/// BatchSubscribe(handler): handler gets the changed types of each commit.
	/// Unsubscribe(subscriber) removes every handler whose Target is subscriber.
	/// Handlers run on the committing thread.
	/// </summary>
	public interface IEntityChangeWatcher
	{
		void BatchSubscribe(Action<IEnumerable<Type>> handler);
		void Unsubscribe(object subscriber);
		void NotifyChanged(IEnumerable<Type> changedTypes);
	}

	public class EntityChangeWatcher : IEntityChangeWatcher
	{
		readonly List<Action<IEnumerable<Type>>> subscriptions = new List<Action<IEnumerable<Type>>>();

		public void BatchSubscribe(Action<IEnumerable<Type>> handler)
		{
			lock(subscriptions)
				subscriptions.Add(handler);
		}

		public void Unsubscribe(object subscriber)
		{
			lock(subscriptions)
				subscriptions.RemoveAll(handler => handler.Target == subscriber);
		}

		public void NotifyChanged(IEnumerable<Type> changedTypes)
		{
			var changed = changedTypes.ToArray();
			Action<IEnumerable<Type>>[] list;
			lock(subscriptions)
				list = subscriptions.ToArray();
			foreach(var handler in list)
				handler(changed);
		}
	}
}
