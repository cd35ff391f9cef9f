/*
 * Shows accounts in a journal, one projected row per account with its linked client's name, and
 * derives display colours from the deactivation flag and the paid-until date. The search text is
 * matched against the Id, login, customer and email columns of the account itself.
 */
using System;
using Autofac;
using NHibernate;
using NHibernate.Criterion.Lambda;
using NHibernate.Transform;
using QS.DomainModel.NotifyChange;
using QS.DomainModel.UoW;
using BRAVEBEX.Inside.Domain.CRM;
using BRAVEBEX.Inside.Domain.Cloud;
using QS.Journal;
using QS.Permissions;
using QS.Project.Services;
using QS.Dialog;
using QS.DomainModel.Entity;
using QS.Navigation;

namespace Insider.Journal.ViewModels.Cloud
{
	public class AccountJournalViewModel : EntityJournalViewModelBase<Account, Insider.ViewModels.Cloud.AccountViewModel, AccountJournalNode>
	{
		public AccountJournalViewModel(
			IUnitOfWorkFactory unitOfWorkFactory,
			IEntityChangeWatcher changeWatcher,
			INavigationManager navigationManager,
			IDeleteEntityService deleteEntityService = null,
			ICurrentPermissionService currentPermissionService = null
		) : base(unitOfWorkFactory, navigationManager, changeWatcher, deleteEntityService, currentPermissionService)
		{
		}

		protected override IQueryOver<Account> ItemsQuery(IUnitOfWork uow)
		{
			var query = uow.Session.QueryOver<Account>();
			query.Where(GetSearchCriterion<Account>(
				x => x.Id,
				x => x.Login,
				x => x.Customer,
				x => x.Email
			));

			AccountJournalNode resultAlias = null;
			Client clientAlias = null;
			// The left join keeps accounts without a client, with a null Client column. No
			// ordering is set here.
			return query.Left.JoinAlias(x => x.Client, () => clientAlias)
				.SelectList((list) => list
					.Select(x => x.Id).WithAlias(() => resultAlias.Id)
					.Select(x => x.Deactivated).WithAlias(() => resultAlias.Disabled)
					.Select(x => x.Login).WithAlias(() => resultAlias.Login)
					.Select(x => x.Customer).WithAlias(() => resultAlias.Name)
					.Select(x => x.Email).WithAlias(() => resultAlias.Email)
					.Select(() => clientAlias.Name).WithAlias(() => resultAlias.Client)
					.Select(x => x.PaidUntil).WithAlias(() => resultAlias.PaidUntil))
				.TransformUsing(Transformers.AliasToBean<AccountJournalNode>());
		}
	}

	public class AccountJournalNode
	{
		public int Id { get; set; }
		public bool Disabled { get; set; }
		public string Login { get; set; }
		public string Name { get; set; }
		public string Client { get; set; }
		public string Email { get; set; }
		public DateTime? PaidUntil { get; set; }

		public string PaidUntilText => PaidUntil?.ToShortDateString();
		public string RowColor => Disabled == false ? "Black" : "Gray";

		/// <summary>
		/// Checks run in order. A disabled account is gray whatever its date, no date is black, a
		/// past date is red, and a date less than a month ahead is orange. Example: on 10 March, a
		/// paid-until of 5 April is before 10 April and shows orange, while 15 April shows black.
		/// </summary>
		public string PaidColor {
			get {
				if(Disabled)
					return "Gray";

				if(PaidUntil == null)
					return "Black";

				if(PaidUntil < DateTime.Today)
					return "Red";

				if(PaidUntil < DateTime.Today.AddMonths(1))
					return "Orange";

				return "Black";
			}
		}
	}
}
