/*
 * Lists cloud accounts in a journal. ItemsQuery builds an NHibernate query over Account and
 * narrows it by the journal's search text. It then left-joins the linked client and projects each
 * row into an AccountJournalNode. The node derives the display text and a highlight colour from
 * the paid-until date and the disabled flag.
 */
using System;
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

namespace ClientManager.Journal.ViewModels.Cloud
{
    public class AccountJournalViewModel : EntityJournalViewModelBase<Account, AccountViewModel, AccountJournalNode>
    {
        public AccountJournalViewModel(
            IUnitOfWorkFactory unitOfWorkFactory,
            IEntityChangeWatcher changeWatcher,
            INavigationManager navigationManager,
            IDeleteEntityService deleteEntityService = null,
            QS.Permissions.ICurrentPermissionService currentPermissionService = null
        ) : base(unitOfWorkFactory, navigationManager, changeWatcher, deleteEntityService, currentPermissionService)
        { }

        protected override IQueryOver<Account> ItemsQuery(IUnitOfWork uow)
        {
            var query = uow.Session.QueryOver<Account>();

            // The search text is matched against the account's Id, Login, Customer and Email
            // columns; the client name is not part of the search.
            query.Where(GetSearchCriterion<Account>(
                a => a.Id,
                a => a.Login,
                a => a.Customer,
                a => a.Email
            ));

            AccountJournalNode resultAlias = null;
            BRAVEBEX.Inside.Domain.CRM.Client clientAlias = null;

            // A left join keeps accounts that have no linked client, and their Client column comes
            // back null.
            query.Left.JoinAlias(a => a.Client, () => clientAlias)
            .SelectList(list => list
                .Select(a => a.Id).WithAlias(() => resultAlias.Id)
                .Select(a => a.Deactivated).WithAlias(() => resultAlias.Disabled)
                .Select(a => a.Login).WithAlias(() => resultAlias.Login)
                .Select(a => a.Customer).WithAlias(() => resultAlias.Name)
                .Select(a => a.Email).WithAlias(() => resultAlias.Email)
                .Select(() => clientAlias.Name).WithAlias(() => resultAlias.Client)
                .Select(a => a.PaidUntil).WithAlias(() => resultAlias.PaidUntil)
            )
            .TransformUsing(Transformers.AliasToBean<AccountJournalNode>());

            return query;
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

        /// <summary>
        /// Stays null when there is no paid-until date, so the cell shows nothing.
        /// </summary>
        public string PaidUntilText => PaidUntil?.ToShortDateString();

        /// <summary>
        /// The order of the checks sets the priority: no date gives no colour, a disabled account
        /// is always gray even when overdue, then overdue is red, and less than a month left is
        /// orange.
        /// </summary>
        public string PaidColor
        {
            get
            {
                if(!PaidUntil.HasValue)
                    return null;
                if(Disabled)
                    return "gray";
                if(PaidUntil.Value < DateTime.Today)
                    return "red";
                // Example: if today is 10 March, a date of 25 March is orange, because it is
                // before 10 April. A date of 15 April gives no colour.
                if(PaidUntil.Value < DateTime.Today.AddMonths(1))
                    return "orange";
                return null;
            }
        }
    }
}
