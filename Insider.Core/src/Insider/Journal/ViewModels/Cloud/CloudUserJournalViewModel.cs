/*
 * Lists cloud users with their account login, client name and most recent session start,
 * optionally narrowed to one account chosen in a filter. The constructor resolves the filter
 * through Autofac, passing this journal as its owner. ItemsQuery reads the filter's Account each
 * time it builds the query. Rows are grouped by user id so that the left-joined sessions collapse
 * into one last-login value, which the node turns into a colour graded by age.
 */
using System;
using System.Linq;
using Autofac;
using Insider.ViewModels.CRM;
using NHibernate;
using NHibernate.Criterion;
using NHibernate.Criterion.Lambda;
using NHibernate.SqlCommand;
using NHibernate.Transform;
using QS.DomainModel.NotifyChange;
using QS.DomainModel.UoW;
using BRAVEBEX.Inside.Domain.CRM;
using BRAVEBEX.Inside.Domain.Cloud;
using QS.Journal;
using QS.ViewModels.Control.EEVM;
using QS.Permissions;
using QS.Project.Services;
using QS.Utilities.Numeric;
using Client = BRAVEBEX.Inside.Domain.CRM.Client;
using QS.Navigation;

namespace Insider.Journal.ViewModels.Cloud
{
	public class CloudUserJournalViewModel : EntityJournalViewModelBase<CloudUser, Insider.ViewModels.Cloud.CloudUserViewModel, CloudUserJournalNode>
	{
		#region Models

		private readonly PhoneFormatter phoneFormatter;
		
		#endregion


		#region Свойства

		public CloudUserFilterViewModel Filter { get; private set; }

		#endregion

		public CloudUserJournalViewModel(
			PhoneFormatter phoneFormatter,
			IUnitOfWorkFactory unitOfWorkFactory,
			IEntityChangeWatcher changeWatcher,
			INavigationManager navigationManager,
			ILifetimeScope autofacScope,
			IDeleteEntityService deleteEntityService = null,
			ICurrentPermissionService currentPermissionService = null
		) : base(unitOfWorkFactory, navigationManager, changeWatcher, deleteEntityService, currentPermissionService)
		{
			this.phoneFormatter = phoneFormatter ?? throw new ArgumentNullException(nameof(phoneFormatter));

			// The filter receives this journal as its IJournalViewModel. It is stored both as
			// JournalFilter and as Filter, for typed access in ItemsQuery.
			this.JournalFilter = Filter = autofacScope.Resolve<CloudUserFilterViewModel>(
				new TypedParameter(typeof(IJournalViewModel), this)
			);

			// Action setup runs only after Filter has been assigned.
			CreateButtonActionsViewModel();
			CreateNodeActions();
		}

		protected override IQueryOver<CloudUser> ItemsQuery(IUnitOfWork uow)
		{
			CloudUserJournalNode resultAlias = null;
			CloudUser userAlias = null;
			Account accountAlias = null;
			Client clientAlias = null;
			CloudSession sessionAlias = null;

			var query = uow.Session.QueryOver<CloudUser>(() => userAlias);
			// The client name criterion refers to clientAlias, which is bound by the join further
			// down. Exact match mode is set just before the phone field. Its search text is first
			// passed through phoneFormatter so it is compared in the formatter's phone format.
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
				.Finish()
			);

			// With no account chosen, users of every account are listed.
			if(Filter.Account != null) {
				query.Where(x => x.Account.Id == Filter.Account.Id);
			}

			return query
				.Left.JoinAlias(x => x.Account, () => accountAlias)
				.Left.JoinAlias(x => x.Client, () => clientAlias)
				.JoinEntityAlias(() => sessionAlias, () => sessionAlias.User.Id == userAlias.Id, JoinType.LeftOuterJoin)
				.SelectList((list) => list
					.SelectGroup(x => x.Id).WithAlias(() => resultAlias.Id)
					.Select(x => x.Login).WithAlias(() => resultAlias.Login)
					.Select(x => x.Name).WithAlias(() => resultAlias.Name)
					.Select(x => x.Post).WithAlias(() => resultAlias.Post)
					.Select(x => x.Phone).WithAlias(() => resultAlias.Phone)
					.Select(x => x.Email).WithAlias(() => resultAlias.Email)
					.Select(x => x.Comment).WithAlias(() => resultAlias.Comment)
					.Select(() => accountAlias.Login).WithAlias(() => resultAlias.Account)
					.Select(() => clientAlias.Name).WithAlias(() => resultAlias.Client)
					.SelectMax(() => sessionAlias.StartTime).WithAlias(() => resultAlias.LastLogin))
				.TransformUsing(Transformers.AliasToBean<CloudUserJournalNode>());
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
		/// Colour depends on days since the last login, measured from the current time. Up to 30
		/// days is green. From 30 to 180 days, the red and green channels both move from 170 to
		/// 100: 105 days gives t 0.5, v 135 and "#878700". From 180 to 365 days, red stays at 255
		/// while green falls from 100 to 0: 272.5 days gives "#FF3200". Anything older is dark red,
		/// and a user who never logged in is gray.
		/// </summary>
		public string LastLoginColor {
			get {
				if(LastLogin == null)
					return "gray";

				var dayDiff = (DateTime.Now - LastLogin.Value).TotalDays;
				if(dayDiff <= 30) return "#00AA00";
				if(dayDiff <= 180) {
					var t = (dayDiff - 30) / (180 - 30);
					var v = (int)(170 - t * (170 - 100));
					return $"#{v:X2}{v:X2}00";
				}
				if(dayDiff <= 365) {
					var t = (dayDiff - 180) / (365 - 180);
					var r = 255;
					var g = (int)(100 - t * 100);
					return $"#{r:X2}{g:X2}00";
				}
				return "#CC0000";
			}
		}
	}
}
