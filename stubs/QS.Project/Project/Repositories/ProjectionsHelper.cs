// Stand-in for QS.Project.Repositories.ProjectionsHelper.
using System;
using System.Linq.Expressions;
using NHibernate.Criterion;

namespace QS.Project.Repositories
{
	public static class ProjectionsHelper
	{
		/// <summary>DISTINCT of one property of the query's root.</summary>
		public static IProjection Distinct<T>(Expression<Func<T, object>> property) => Projections.Distinct(Projections.Property(property));
	}
}
