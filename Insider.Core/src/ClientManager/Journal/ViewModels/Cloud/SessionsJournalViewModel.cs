/*
 * Lists cloud user sessions in a read-only journal. The constructor gets the filter from Autofac,
 * creates a ThreadDataLoader that runs ItemsQuery, and clears the node actions so no menu is
 * offered. ItemsQuery narrows the list by account, database and closed state from the filter, and
 * matches the search text against the user name and the session id. It left-joins the user,
 * database and account, then projects rows into SessionsJournalNode with the latest EndTime first.
 */
using Autofac;
using ClientManager.Journal.Filter.ViewModels.Cloud;
using NHibernate;
using NHibernate.Transform;
using QS.DomainModel.UoW;
using BRAVEBEX.Inside.Domain.Cloud;
using QS.Navigation;
using QS.Project.Journal;
using QS.Project.Journal.DataLoader;
using QS.Project.Journal.EntitySelector;

namespace ClientManager.Journal.ViewModels.Cloud
{
	public class SessionsJournalViewModel : JournalViewModelBase
	{
		/// <summary>
		/// Set in the constructor before the loader is created, and read again on every load.
		/// </summary>
		private SessionsFilterViewModel Filter;

		public SessionsJournalViewModel(IUnitOfWorkFactory unitOfWorkFactory, ILifetimeScope autofacScope, INavigationManager navigation) : base(navigation)
		{
			Title = "Сессии пользователей";

			JournalFilter = Filter = autofacScope.Resolve<SessionsFilterViewModel>(new TypedParameter(typeof(JournalViewModelBase), this));

			var dataLoader = new ThreadDataLoader<SessionsJournalNode>(unitOfWorkFactory);
			dataLoader.AddQuery(ItemsQuery);
			DataLoader = dataLoader;

			//Действия контекстного меню
			NodeActionsList.Clear();
		}

		protected IQueryOver<CloudSession> ItemsQuery(IUnitOfWork uow)
		{
			SessionsJournalNode resultAlias = null;
			CloudSession sessionAlias = null;
			CloudUser userAlias = null;
			Database databaseAlias = null;
			Account accountAlias = null;

			var query = uow.Session.QueryOver(() => sessionAlias);

			if (Filter.Account != null)
			{
				query.Where(x => x.Account.Id == Filter.Account.Id);
			}
			if (Filter.Database != null)
			{
				query.Where(x => x.Database.Id == Filter.Database.Id);
			}
			// Unless ShowClosed is set, only sessions whose IsClosed is false are listed.
			if (!Filter.ShowClosed)
			{
				query.Where(x => x.IsClosed == false);
			}

			// userAlias is bound by the JoinAlias below on the same query, so it is defined by the
			// time the SQL is built.
			query.Where(GetSearchCriterion(() => userAlias.Name, () => sessionAlias.SessionId));

			// Left joins keep sessions that lack a user, database or account, and those columns
			// come back null. The Account column carries the account's Customer value.
			return query.Left.JoinAlias(x => x.User, () => userAlias)
							 .Left.JoinAlias(x => x.Database, () => databaseAlias)
							 .Left.JoinAlias(x => x.Account, () => accountAlias)
							 .SelectList(list => list
										 .Select(x => x.Id).WithAlias(() => resultAlias.Id)
										 .Select(() => userAlias.Name).WithAlias(() => resultAlias.UserName)
										 .Select(x => x.IsClosed).WithAlias(() => resultAlias.Closed)
										 .Select(x => x.StartTime).WithAlias(() => resultAlias.StartTime)
										 .Select(x => x.EndTime).WithAlias(() => resultAlias.EndTime)
										 .Select(() => databaseAlias.BaseName).WithAlias(() => resultAlias.Database)
										 .Select(() => accountAlias.Customer).WithAlias(() => resultAlias.Account)
									   )
									 .OrderBy(x => x.EndTime).Desc
									 .TransformUsing(Transformers.AliasToBean<SessionsJournalNode>());
		}
	}

	public class SessionsJournalNode
	{
		public int Id { get; set; }
		public string UserName { get; set; }
		public bool Closed { get; set; }
		public System.DateTime StartTime { get; set; }
		public System.DateTime EndTime { get; set; }
		public string Database { get; set; }
		public string Account { get; set; }

		/// <summary>
		/// "g" gives the short date and short time in the current culture.
		/// </summary>
		public string StartTimeText => StartTime.ToString("g");
		public string EndTimeText => EndTime.ToString("g");
	}
}
