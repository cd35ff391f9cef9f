/*
 * Lists cloud users in a journal that can be narrowed to one account. The constructor resolves a
 * CloudUserFilterViewModel from Autofac and makes it the journal filter. ItemsQuery reads that
 * filter on every build and also matches the search text, including a phone-formatted form of it.
 * It joins the account, the client and the user's sessions, then groups by user so each row
 * carries the latest session start. CloudUserJournalNode turns the time since that login into a
 * colour.
 */
using System;
using Autofac;
using ClientManager.Journal.Filter.ViewModels.Cloud;
using Insider.ViewModels.Cloud;
using NHibernate;
using NHibernate.Criterion;
using NHibernate.Transform;
using QS.DomainModel.NotifyChange;
using QS.DomainModel.UoW;
using BRAVEBEX.Inside.Domain.Cloud;
using QS.Navigation;
using QS.Project.Journal;
using QS.Project.Services;
using QS.Utilities.Numeric;

namespace ClientManager.Journal.ViewModels.Cloud
{
	public class CloudUserJournalViewModel : EntityJournalViewModelBase<CloudUser, CloudUserViewModel, CloudUserJournalNode>
	{
		readonly PhoneFormatter phoneFormatter;

		public CloudUserFilterViewModel Filter { get; private set; }
		public CloudUserJournalViewModel(
			PhoneFormatter phoneFormatter,
			IUnitOfWorkFactory unitOfWorkFactory,
			IEntityChangeWatcher changeWatcher,
			INavigationManager navigationManager,
			ILifetimeScope autofacScope,
			IDeleteEntityService deleteEntityService = null,
			QS.Permissions.ICurrentPermissionService currentPermissionService = null
		) : base(unitOfWorkFactory, navigationManager, changeWatcher, deleteEntityService, currentPermissionService)
		{
			// The phone formatter is required because ItemsQuery calls it on the search text every
			// time the journal is queried.
			this.phoneFormatter = phoneFormatter ?? throw new ArgumentNullException(nameof(phoneFormatter));
			// The filter receives this journal as its JournalViewModelBase parameter. Filter must
			// be set here, because ItemsQuery dereferences it without a null check.
			this.JournalFilter = Filter = autofacScope.Resolve<CloudUserFilterViewModel>(new TypedParameter(typeof(JournalViewModelBase), this));
		}

		protected override IQueryOver<CloudUser> ItemsQuery(IUnitOfWork uow)
		{
			CloudUserJournalNode resultAlias = null;
			CloudUser userAlias = null;
			Account accountAlias = null;
			BRAVEBEX.Inside.Domain.CRM.Client clientAlias = null;
			CloudSession sessionAlias = null;

			var query = uow.Session.QueryOver<CloudUser>(() => userAlias);
			// clientAlias is used here before its join is declared; the alias is bound later by
			// the Left.JoinAlias on Client.
			query.Where(MakeSearchCriterion<CloudUser>()
				.By(() => userAlias.Id)
				.By(() => userAlias.Login)
				.By(() => userAlias.Name)
				.By(() => userAlias.Post)
				.By(() => userAlias.Email)
				.By(() => userAlias.Comment)
				.By(() => clientAlias.Name)
				.WithLikeMode(MatchMode.Exact)
				.ByPrepareValue(s => phoneFormatter.FormatString(s), () => userAlias.Phone)
				.Finish());

			// With no account chosen in the filter, users of all accounts are listed.
			if(Filter.Account != null)
				query.Where(x => x.Account.Id == Filter.Account.Id);

			query.Left.JoinAlias(x => x.Account, () => accountAlias)
			.Left.JoinAlias(x => x.Client, () => clientAlias)
			.JoinEntityAlias(() => sessionAlias, () => sessionAlias.User.Id == userAlias.Id, NHibernate.SqlCommand.JoinType.LeftOuterJoin)
			.SelectList(list => list
				.SelectGroup(x => x.Id).WithAlias(() => resultAlias.Id)
				.Select(x => x.Login).WithAlias(() => resultAlias.Login)
				.Select(x => x.Name).WithAlias(() => resultAlias.Name)
				.Select(x => x.Post).WithAlias(() => resultAlias.Post)
				.Select(x => x.Phone).WithAlias(() => resultAlias.Phone)
				.Select(x => x.Email).WithAlias(() => resultAlias.Email)
				.Select(x => x.Comment).WithAlias(() => resultAlias.Comment)
				.Select(() => accountAlias.Login).WithAlias(() => resultAlias.Account)
				.Select(() => clientAlias.Name).WithAlias(() => resultAlias.Client)
				.SelectMax(() => sessionAlias.StartTime).WithAlias(() => resultAlias.LastLogin)
			)
			.TransformUsing(Transformers.AliasToBean<CloudUserJournalNode>());

			return query;
		}
	}
	public class CloudUserJournalNode
	{
		public int Id { get; set; }
		public string Account { get; set; }
		public string Client { get; set; }
		public string Login { get; set; }
		public string Name { get; set; }
		public string Post { get; set; }
		public string Phone { get; set; }
		public string Email { get; set; }
		public string Comment { get; set; }
		public DateTime? LastLogin { get; set; }
		/// <summary>
		/// No login gives gray. Up to 30 days is a fixed green. From 30 to 180 days the colour
		/// fades from #AAAA00 to #646400. From 180 to 365 days it goes from #FF6400 to #FF0000.
		/// Anything older is #CC0000.
		/// </summary>
		public string LastLoginColor {
			get {
				if (!LastLogin.HasValue)
					return "gray";

				double days = (DateTime.Now - LastLogin.Value).TotalDays;
				if (days <= 30)
						return "#00AA00";

				if (days <= 180)					{
					// Example: 105 days gives t = 0.5 and val = 170 − 35 = 135 (0x87), so the
					// colour is #878700.
					double t = (days - 30) / 150.0;
					int val = (int)(170 - (t * 70));
					return $"#{val:X2}{val:X2}00";
				}

				if (days <= 365)					{
					// Example: 272.5 days gives t = 0.5 and g = 50 (0x32), so the colour is
					// #FF3200.
					double t = (days - 180) / 185.0;
					int r = 255;
					int g = (int)(100 - t * 100);
					return $"#{r:X2}{g:X2}00";
				}

				return "#CC0000";
			}
		}
	}
}
