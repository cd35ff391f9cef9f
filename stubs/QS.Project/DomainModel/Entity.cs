// Stand-in for QS.DomainModel.Entity: change notification base, entity marker and helpers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace QS.DomainModel.Entity
{
	public interface IDomainObject
	{
		int Id { get; }
	}

	[AttributeUsage(AttributeTargets.Property, AllowMultiple = true)]
	public class PropertyChangedAlsoAttribute : Attribute
	{
		public string[] PropertyNames { get; }
		public PropertyChangedAlsoAttribute(params string[] propertyNames) { PropertyNames = propertyNames; }
	}

	public enum GrammaticalGender { Masculine, Feminine, Neuter, Plural }

	[AttributeUsage(AttributeTargets.Class)]
	public class AppellativeAttribute : Attribute
	{
		public string Nominative { get; set; }
		public string NominativePlural { get; set; }
		public GrammaticalGender Gender { get; set; }
	}

	public class PropertyChangedBase : INotifyPropertyChanged
	{
		public virtual event PropertyChangedEventHandler PropertyChanged;

		// Members are virtual so that NHibernate can proxy entities derived from this class.
		/// <summary>Raises the property and every name of its [PropertyChangedAlso] attributes.</summary>
		protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = "")
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
			var prop = propertyName == null ? null : GetType().GetProperty(propertyName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if(prop == null)
				return;
			foreach(var attr in prop.GetCustomAttributes<PropertyChangedAlsoAttribute>(true))
				foreach(var name in attr.PropertyNames)
					PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
		}

		protected virtual void OnPropertyChanged<T>(Expression<Func<T>> selector) => OnPropertyChanged(GetName(selector.Body));

		/// <returns>true only when the value really changed.</returns>
		protected virtual bool SetField<T>(ref T field, T value, [CallerMemberName] string propertyName = "")
		{
			if(EqualityComparer<T>.Default.Equals(field, value))
				return false;
			field = value;
			OnPropertyChanged(propertyName);
			return true;
		}

		protected virtual bool SetField<T>(ref T field, T value, Expression<Func<T>> selector) => SetField(ref field, value, GetName(selector.Body));

		internal static string GetName(Expression body)
		{
			if(body is UnaryExpression u)
				body = u.Operand;
			return ((MemberExpression)body).Member.Name;
		}
	}

	public static class DomainHelper
	{
		/// <summary>Id of an IDomainObject or of any object with an int Id property (journal nodes).</summary>
		public static int GetId(this object entity)
		{
			if(entity is IDomainObject d)
				return d.Id;
			return (int)entity.GetType().GetProperty("Id").GetValue(entity);
		}

		public static IEnumerable<int> GetIds(this IEnumerable list) => list.Cast<object>().Select(GetId);

		public static bool EqualDomainObjects(object obj1, object obj2)
		{
			if(obj1 == null || obj2 == null)
				return obj1 == obj2;
			if(obj1 is IDomainObject || obj2 is IDomainObject)
				return NHibernate.NHibernateUtil.GetClass(obj1) == NHibernate.NHibernateUtil.GetClass(obj2) && GetId(obj1) == GetId(obj2);
			return obj1.Equals(obj2);
		}

		public static bool IsSame(object obj1, object obj2) => EqualDomainObjects(obj1, obj2);
	}
}
