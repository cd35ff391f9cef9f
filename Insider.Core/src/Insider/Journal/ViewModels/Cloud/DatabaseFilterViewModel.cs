/*
 * Holds the one filter value of the database journal: an optional account. The builder creates an
 * entity entry bound to the Account property, so an account chosen in that entry is written
 * straight into Account, which the journal reads each time it builds its query.
 */
using QS.Commands;
using QS.DomainModel.Entity;
using QS.DomainModel.UoW;
using BRAVEBEX.Inside.Domain.Bug;
using BRAVEBEX.Inside.Domain.Cloud;
using BRAVEBEX.Inside.Domain.Production;
using QS.Journal;
using QS.Navigation;
using QS.Project.Journal;
using QS.ViewModels.Control.EEVM;
using Autofac;

namespace Insider.Journal.ViewModels.Cloud
{
    public class DatabaseFilterViewModel : JournalFilterViewModelBase<DatabaseFilterViewModel>
    {
        public DatabaseFilterViewModel(IJournalViewModel journalViewModel, INavigationManager navigation, ILifetimeScope autofacScope, IUnitOfWorkFactory unitOfWorkFactory = null) : base(journalViewModel, unitOfWorkFactory)
        {
            var builder = new CommonEEVMBuilderFactory<DatabaseFilterViewModel>(journalViewModel, this, UoW, navigation, autofacScope);

			EntryAccount = builder.ForProperty(x => x.Account).MakeByType().Finish();
		}

        Account account;
		/// <summary>
		/// Null means no restriction: DatabaseJournalViewModel adds an account condition only when
		/// this is set.
		/// </summary>
		public Account Account {
			get => account;
			set => SetField(ref account, value);
		}

		public EntityEntryViewModel<Account> EntryAccount { get; private set; }

    }
}
