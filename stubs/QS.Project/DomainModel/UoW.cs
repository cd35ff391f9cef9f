// Stand-in for QS.DomainModel.UoW: a unit of work over one NHibernate session.
using System;
using System.Collections.Generic;
using System.Linq;
using NHibernate;
using NHibernate.Linq;
using QS.DomainModel.NotifyChange;

namespace QS.DomainModel.UoW
{
	/// <summary>
	/// One NHibernate session. GetAll&lt;T&gt;() is NHibernate LINQ, so its Delete()/UpdateBuilder()…Update() run at once
	/// against the database. Save() stores in the session, Commit() flushes it in a transaction and tells
	/// IEntityChangeWatcher which entity types changed.
	/// </summary>
	public interface IUnitOfWork : IDisposable
	{
		ISession Session { get; }
		IQueryable<T> GetAll<T>();
		T GetById<T>(int id);
		IList<T> GetById<T>(IEnumerable<int> ids);
		void Save(object entity);
		void Commit();
	}

	public interface IUnitOfWorkFactory
	{
		/// <summary>A new unit of work; the caller disposes it.</summary>
		IUnitOfWork Create(string title = null);
	}

	public class UnitOfWork : IUnitOfWork
	{
		readonly IEntityChangeWatcher watcher;
		readonly HashSet<Type> changed = new HashSet<Type>();

		public UnitOfWork(ISessionFactory factory, IEntityChangeWatcher watcher)
		{
			Session = factory.OpenSession();
			// Nothing reaches the database before Commit (bulk LINQ Delete/Update run at once).
			Session.FlushMode = FlushMode.Commit;
			this.watcher = watcher;
		}

		public ISession Session { get; }

		public IQueryable<T> GetAll<T>() => Session.Query<T>();

		public T GetById<T>(int id) => Session.Get<T>(id);

		public IList<T> GetById<T>(IEnumerable<int> ids)
		{
			return ids.Select(id => Session.Get<T>(id)).Where(x => x != null).ToList();
		}

		public void Save(object entity)
		{
			Session.SaveOrUpdate(entity);
			changed.Add(NHibernateUtil.GetClass(entity));
		}

		public void Commit()
		{
			using(var tx = Session.BeginTransaction()) {
				Session.Flush();
				tx.Commit();
			}
			var types = changed.ToArray();
			changed.Clear();
			if(types.Length > 0)
				watcher?.NotifyChanged(types);
		}

		public void Dispose() => Session.Dispose();
	}

	public class UnitOfWorkFactory : IUnitOfWorkFactory
	{
		readonly ISessionFactory factory;
		readonly IEntityChangeWatcher watcher;

		public UnitOfWorkFactory(ISessionFactory factory, IEntityChangeWatcher watcher)
		{
			this.factory = factory;
			this.watcher = watcher;
		}

		public IUnitOfWork Create(string title = null) => new UnitOfWork(factory, watcher);
	}
}
