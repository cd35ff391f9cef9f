/*
 * Lists cloud user sessions in a plain journal rather than an entity journal. The constructor sets
 * the title, gets the filter from Autofac bound to this journal, and registers ItemsQuery with a
 * ThreadDataLoader. ItemsQuery applies the account, database and closed-session filters and the
 * search text, left-joins user, database and account, and projects each row into a
 * SessionsJournalNode, newest end time first.
 */
using System.Linq;
using Autofac;
using Insider.Repository.Bug;
using NHibernate;
using NHibernate.Criterion;
using NHibernate.Transform;
using QS.Commands;
using QS.DomainModel.Entity;
using QS.DomainModel.NotifyChange;
using QS.DomainModel.UoW;
using BRAVEBEX.Inside.Domain.Bug;
using BRAVEBEX.Inside.Domain.Cloud;
using QS.Journal;
using QS.Navigation;
using QS.Project.Journal;
using QS.Project.Journal.DataLoader;

namespace Insider.Journal.ViewModels.Cloud
{
	public class SessionsJournalViewModel : JournalViewModelBase<SessionsJournalNode>
	{
		SessionsFilterViewModel Filter;

		public SessionsJournalViewModel (IUnitOfWorkFactory unitOfWorkFactory, ILifetimeScope autofacScope, INavigationManager navigation)
			: base (navigation)
		{
			Title = "Сессии пользователей";

			// As in the database journal, the TypedParameter hands this journal to the filter's
			// IJournalViewModel constructor argument.
			JournalFilter = Filter = autofacScope.Resolve<SessionsFilterViewModel>(new TypedParameter(typeof(IJournalViewModel), this));

			// The loader gets the unit-of-work factory it runs ItemsQuery with, and the query is
			// registered for CloudSession.
			var threadLoader = new ThreadDataLoader<SessionsJournalNode>(unitOfWorkFactory);
			threadLoader.AddQuery<CloudSession>(ItemsQuery);
			DataLoader = threadLoader;

			CreateButtonActionsViewModel();
			AddRefreshButton();
		}

		protected IQueryOver<CloudSession> ItemsQuery(IUnitOfWork uow)
		{
			CloudSession sessionAlias = null;

            SessionsJournalNode resultAlias = null;
            CloudUser userAlias = null;
			Database databaseAlias = null;
			Account accountAlias = null;

			var query = uow.Session.QueryOver(() => sessionAlias);
			// These conditions compare the session's own account and database ids against the
			// filter's entities, so they do not depend on the joins below.
			if (Filter.Account != null)
			{
				query.Where (x => x.Account.Id == Filter.Account.Id);
			}
			if (Filter.Database != null)
			{
				query.Where (x => x.Database.Id == Filter.Database.Id);
			}
			if(!Filter.ShowClosed)
			{
				query.Where(x => x.IsClosed == false);
			}
			
			// Search text is matched against the user's name and the session id. userAlias is
			// bound by the join added below.
			query.Where (GetSearchCriterion (
					() => userAlias.Name,
					() => sessionAlias.SessionId
				));

			// Left joins keep sessions that have no user, database or account, with nulls in those
			// columns.
			query.Left.JoinAlias(x => x.User, () => userAlias)
				 .Left.JoinAlias(x => x.Database, () => databaseAlias)
				 .Left.JoinAlias(x => x.Account, () => accountAlias);

			// Note that the Account column carries the account's Customer value, not its login.
			query.SelectList (list => list
			       .Select (x => x.Id).WithAlias(() => resultAlias.Id)
			       .Select (() => userAlias.Name).WithAlias(() => resultAlias.UserName)
			       .Select (x => x.IsClosed).WithAlias(() => resultAlias.Closed)
			       .Select (x => x.StartTime).WithAlias(() => resultAlias.StartTime)
			       .Select (x => x.EndTime).WithAlias(() => resultAlias.EndTime)
			       .Select (() => databaseAlias.BaseName).WithAlias(() => resultAlias.Database)
			       .Select (() => accountAlias.Customer).WithAlias(() => resultAlias.Account)
			                   )
					   .OrderBy(x => x.EndTime).Desc
					   .TransformUsing (Transformers.AliasToBean<SessionsJournalNode>());

			return query;
		}
	}
}
