// Stand-in for QS.DomainModel.NotifyChange: tells subscribers which entity types a commit changed.
using System;
using System.Collections.Generic;
using System.Linq;

namespace QS.DomainModel.NotifyChange
{
	/// <summary>
	/// Journals subscribe here to reload after a commit.
	/// BatchSubscribe(handler, types): handler gets the changed types of each commit that touched one of <paramref name="types"/>
	/// (any type when none is given). Unsubscribe(subscriber) removes every handler whose Target is subscriber.
	/// Handlers run on the committing thread.
	/// </summary>
	public interface IEntityChangeWatcher
	{
		void BatchSubscribe(Action<IEnumerable<Type>> handler, params Type[] types);
		void Unsubscribe(object subscriber);
		void NotifyChanged(IEnumerable<Type> changedTypes);
	}

	public class EntityChangeWatcher : IEntityChangeWatcher
	{
		readonly List<(Action<IEnumerable<Type>> handler, Type[] types)> subscriptions = new List<(Action<IEnumerable<Type>>, Type[])>();

		public void BatchSubscribe(Action<IEnumerable<Type>> handler, params Type[] types)
		{
			lock(subscriptions)
				subscriptions.Add((handler, types));
		}

		public void Unsubscribe(object subscriber)
		{
			lock(subscriptions)
				subscriptions.RemoveAll(s => s.handler.Target == subscriber);
		}

		public void NotifyChanged(IEnumerable<Type> changedTypes)
		{
			var changed = changedTypes.ToArray();
			(Action<IEnumerable<Type>> handler, Type[] types)[] list;
			lock(subscriptions)
				list = subscriptions.ToArray();
			foreach(var s in list)
				if(s.types.Length == 0 || changed.Any(c => s.types.Any(t => t.IsAssignableFrom(c))))
					s.handler(changed);
		}
	}
}
