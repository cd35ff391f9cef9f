// Stand-in for QS.Extensions.Observable.Collections.List: a list raising CollectionChanged, also as an NHibernate bag.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using FluentNHibernate.Conventions;
using FluentNHibernate.Conventions.Instances;
using NHibernate.Collection;
using NHibernate.Collection.Generic;
using NHibernate.Engine;
using NHibernate.Persister.Collection;
using NHibernate.UserTypes;

namespace QS.Extensions.Observable.Collections.List
{
	public interface IObservableList<T> : IList<T>, INotifyCollectionChanged { }

	public class ObservableList<T> : ObservableCollection<T>, IObservableList<T>
	{
		public ObservableList() { }
		public ObservableList(IEnumerable<T> items) : base(items) { }
	}

	/// <summary>The bag NHibernate puts into a mapped IObservableList&lt;T&gt; property.</summary>
	public class PersistentObservableBag<T> : PersistentGenericBag<T>, IObservableList<T>
	{
		public PersistentObservableBag(ISessionImplementor session) : base(session) { }
		public PersistentObservableBag(ISessionImplementor session, IEnumerable<T> items) : base(session, items) { }

		public event NotifyCollectionChangedEventHandler CollectionChanged;

		void Raise(NotifyCollectionChangedEventArgs e) => CollectionChanged?.Invoke(this, e);

		public new T this[int index] {
			get => base[index];
			set {
				var old = base[index];
				base[index] = value;
				Raise(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, value, old, index));
			}
		}

		public new void Add(T item)
		{
			base.Add(item);
			Raise(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item, Count - 1));
		}

		public new void Insert(int index, T item)
		{
			base.Insert(index, item);
			Raise(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item, index));
		}

		public new bool Remove(T item)
		{
			int index = IndexOf(item);
			if(index < 0)
				return false;
			RemoveAt(index);
			return true;
		}

		public new void RemoveAt(int index)
		{
			var item = base[index];
			base.RemoveAt(index);
			Raise(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, item, index));
		}

		public new void Clear()
		{
			base.Clear();
			Raise(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
		}
	}

	public class ObservableListType<T> : IUserCollectionType
	{
		public IPersistentCollection Instantiate(ISessionImplementor session, ICollectionPersister persister) => new PersistentObservableBag<T>(session);
		public IPersistentCollection Wrap(ISessionImplementor session, object collection) => new PersistentObservableBag<T>(session, (IEnumerable<T>)collection);
		public IEnumerable GetElements(object collection) => (IEnumerable)collection;
		public bool Contains(object collection, object entity) => ((IList<T>)collection).Contains((T)entity);
		public object IndexOf(object collection, object entity) => ((IList<T>)collection).IndexOf((T)entity);

		public object ReplaceElements(object original, object target, ICollectionPersister persister, object owner, IDictionary copyCache, ISessionImplementor session)
		{
			var result = (IList<T>)target;
			result.Clear();
			foreach(var item in (IEnumerable<T>)original)
				result.Add(item);
			return result;
		}

		public object Instantiate(int anticipatedSize) => new ObservableList<T>();
	}

	/// <summary>Makes a mapped collection property of type IObservableList&lt;T&gt; an ObservableListType&lt;T&gt; bag.</summary>
	public class ObservableListConvention : ICollectionConvention
	{
		public void Apply(ICollectionInstance instance)
		{
			var type = (instance.Member as System.Reflection.PropertyInfo)?.PropertyType;
			if(type != null && type.IsGenericType && type.GetGenericTypeDefinition() == typeof(IObservableList<>))
				instance.CollectionType(typeof(ObservableListType<>).MakeGenericType(type.GetGenericArguments()));
		}
	}
}
