// Stand-in for QS.Journal.Search: the journal's search box and the criterion built from its words.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using NHibernate.Criterion;
using QS.ViewModels;

namespace QS.Journal.Search
{
	/// <summary>Search box of a journal: SearchText (two-way) split into words.</summary>
	public class SearchViewModel : ViewModelBase
	{
		string searchText;
		public virtual string SearchText {
			get => searchText;
			set {
				if(SetField(ref searchText, value))
					OnPropertyChanged(nameof(SearchValues));
			}
		}

		/// <summary>The typed words (never null).</summary>
		public string[] SearchValues => (SearchText ?? string.Empty).Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
	}

	/// <summary>
	/// Every search word must match one of the fields: text fields by LIKE (MatchMode.Anywhere unless WithLikeMode changed it
	/// for the fields added after), other fields (ids, numbers, Guid) by equality when the word converts to their type.
	/// A field may also be a captured IProjection (<c>() => projection</c>), compared as text.
	/// </summary>
	public class SearchCriterion
	{
		readonly string[] values;
		readonly List<Func<string, ICriterion>> fields = new List<Func<string, ICriterion>>();
		MatchMode likeMode = MatchMode.Anywhere;

		public SearchCriterion(string[] values) { this.values = values ?? new string[0]; }

		public SearchCriterion By(Expression<Func<object>> property) => Add(property, () => Projections.Property(property), null);

		public SearchCriterion By<TRoot>(Expression<Func<TRoot, object>> property) => Add(property, () => Projections.Property(property), null);

		public SearchCriterion ByPrepareValue(Func<string, string> prepare, Expression<Func<object>> property) => Add(property, () => Projections.Property(property), prepare);

		public SearchCriterion WithLikeMode(MatchMode mode)
		{
			likeMode = mode;
			return this;
		}

		public ICriterion Finish()
		{
			var all = Restrictions.Conjunction();
			foreach(var value in values) {
				var any = Restrictions.Disjunction();
				foreach(var field in fields) {
					var criterion = field(value);
					if(criterion != null)
						any.Add(criterion);
				}
				all.Add(any);
			}
			return all;
		}

		SearchCriterion Add(LambdaExpression property, Func<IProjection> makeProjection, Func<string, string> prepare)
		{
			var body = property.Body;
			while(body is UnaryExpression unary && unary.NodeType == ExpressionType.Convert)
				body = unary.Operand;
			var type = Nullable.GetUnderlyingType(body.Type) ?? body.Type;
			IProjection projection;
			if(typeof(IProjection).IsAssignableFrom(type)) {
				projection = (IProjection)System.Linq.Expressions.Expression.Lambda(body).Compile().DynamicInvoke();
				type = typeof(string);
			} else
				projection = makeProjection();
			var mode = likeMode;
			if(type == typeof(string))
				fields.Add(v => Restrictions.Like(projection, prepare == null ? v : prepare(v), mode));
			else {
				var converter = TypeDescriptor.GetConverter(type);
				fields.Add(v => converter.IsValid(v) ? Restrictions.Eq(projection, converter.ConvertFromInvariantString(v)) : null);
			}
			return this;
		}
	}
}
