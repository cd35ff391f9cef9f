// Stand-in for QS.Deletion: deletion rules per entity type and the service that deletes an entity with its dependents.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using NHibernate;
using NHibernate.Criterion;
using QS.Deletion.Configuration;
using QS.Dialog;
using QS.DomainModel.Entity;
using QS.DomainModel.NotifyChange;
using QS.DomainModel.UoW;
using QS.Project.Services;

namespace QS.Deletion.Configuration
{
	public class DeleteConfiguration
	{
		internal readonly Dictionary<Type, DeleteInfo> Infos = new Dictionary<Type, DeleteInfo>();

		public DeleteInfo<TEntity> AddHibernateDeleteInfo<TEntity>()
		{
			var info = new DeleteInfo<TEntity>();
			Infos[typeof(TEntity)] = info;
			return info;
		}
	}

	/// <summary>Rows of DependentType whose Property references the entity: deleted (Clear false) or their reference set to null.</summary>
	internal class Dependence
	{
		public Type DependentType;
		public string Property;
		public bool Clear;
	}

	public class DeleteInfo
	{
		internal readonly List<Dependence> Dependences = new List<Dependence>();
	}

	public class DeleteInfo<TEntity> : DeleteInfo
	{
		public DeleteInfo<TEntity> AddDeleteDependence<TDependent>(Expression<Func<TDependent, object>> reference) => Add(reference, false);

		public DeleteInfo<TEntity> AddClearDependence<TDependent>(Expression<Func<TDependent, object>> reference) => Add(reference, true);

		DeleteInfo<TEntity> Add<TDependent>(Expression<Func<TDependent, object>> reference, bool clear)
		{
			Dependences.Add(new Dependence { DependentType = typeof(TDependent), Property = PropertyChangedBase.GetName(reference.Body), Clear = clear });
			return this;
		}
	}
}

namespace QS.Deletion
{
	/// <summary>Nothing to add: the program registers DeleteConfiguration and DeleteEntityGUIService itself.</summary>
	public class DeletionAutofacModule : Autofac.Module { }

	public class DeleteEntityGUIService : IDeleteEntityService
	{
		readonly DeleteConfiguration configuration;
		readonly IUnitOfWorkFactory unitOfWorkFactory;
		readonly IInteractiveService interactive;
		readonly IEntityChangeWatcher changeWatcher;

		public DeleteEntityGUIService(DeleteConfiguration configuration, IUnitOfWorkFactory unitOfWorkFactory, IInteractiveService interactive, IEntityChangeWatcher changeWatcher)
		{
			this.configuration = configuration;
			this.unitOfWorkFactory = unitOfWorkFactory;
			this.interactive = interactive;
			this.changeWatcher = changeWatcher;
		}

		public bool DeleteEntity<TEntity>(int id)
		{
			using(var uow = unitOfWorkFactory.Create("Удаление")) {
				var session = uow.Session;
				var entity = session.Get<TEntity>(id);
				if(entity == null)
					return false;
				var toDelete = new List<object>();
				var toClear = new List<(object item, string property)>();
				Collect(session, entity, toDelete, toClear);

				var message = $"Удалить {Title(typeof(TEntity), false)} №{id}?";
				var deleted = toDelete.Take(toDelete.Count - 1).ToList();
				if(deleted.Count > 0)
					message += "\nБудут также удалены:" + Describe(deleted);
				if(toClear.Count > 0)
					message += "\nБудут очищены ссылки у:" + Describe(toClear.Select(c => c.item).Distinct());
				if(!interactive.Question(message, "Удаление"))
					return false;

				using(var transaction = session.BeginTransaction()) {
					foreach(var (item, property) in toClear)
						item.GetType().GetProperty(property).SetValue(item, null);
					foreach(var item in toDelete)
						session.Delete(item);
					transaction.Commit();
				}
				changeWatcher.NotifyChanged(toDelete.Concat(toClear.Select(c => c.item)).Select(NHibernateUtil.GetClass).Distinct());
				return true;
			}
		}

		/// <summary>Dependents first, the entity itself last.</summary>
		void Collect(ISession session, object entity, List<object> toDelete, List<(object, string)> toClear)
		{
			if(toDelete.Contains(entity))
				return;
			if(configuration.Infos.TryGetValue(NHibernateUtil.GetClass(entity), out var info))
				foreach(var dependence in info.Dependences) {
					IList items = session.CreateCriteria(dependence.DependentType).Add(Restrictions.Eq(dependence.Property, entity)).List();
					foreach(var item in items) {
						if(dependence.Clear)
							toClear.Add((item, dependence.Property));
						else
							Collect(session, item, toDelete, toClear);
					}
				}
			toDelete.Add(entity);
		}

		static string Describe(IEnumerable<object> items)
			=> String.Concat(items.GroupBy(NHibernateUtil.GetClass).Select(g => $"\n— {Title(g.Key, true)}: {g.Count()}"));

		static string Title(Type type, bool plural)
		{
			var a = type.GetCustomAttribute<AppellativeAttribute>();
			return (plural ? a?.NominativePlural : null) ?? a?.Nominative ?? type.Name;
		}
	}
}
