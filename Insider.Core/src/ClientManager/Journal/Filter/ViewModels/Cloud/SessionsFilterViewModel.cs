/*
 * Holds the filter state for a sessions journal: an Account, a Database and a flag for closed
 * sessions. The constructor uses one builder for both entity entries, and each entry is bound to
 * its own property. A value picked in either entry is stored through that property's SetField,
 * which raises its change notice.
 */
using Autofac;
using QS.DomainModel.UoW;
using QS.Navigation;
using QS.Project.Journal;
using QS.ViewModels.Control.EEVM;
using BRAVEBEX.Inside.Domain.Cloud;

namespace ClientManager.Journal.Filter.ViewModels.Cloud
{
	public class SessionsFilterViewModel : JournalFilterViewModelBase<SessionsFilterViewModel>
	{
		public EntityEntryViewModel<Account> EntryAccount;
		public EntityEntryViewModel<Database> EntryDatabase;
		public SessionsFilterViewModel(
			JournalViewModelBase journalViewModel,
			INavigationManager navigation,
			ILifetimeScope autofacScope,
			IUnitOfWorkFactory unitOfWorkFactory = null
		) : base(journalViewModel, unitOfWorkFactory)
		{
			var builder = new CommonEEVMBuilderFactory<SessionsFilterViewModel>(journalViewModel, this, UoW, navigation, autofacScope);

			EntryAccount = builder.ForProperty(x => x.Account)
								   .MakeByType()
								   .Finish();

			EntryDatabase = builder.ForProperty(x => x.Database)
								   .MakeByType()
								   .Finish();
		}

		Account account;
		public virtual Account Account {
			get => account;
			set => SetField(ref account, value);
		}

		Database database;
		public virtual Database Database {
			get => database;
			set => SetField(ref database, value);
		}

		/// <summary>
		/// A plain flag with no entry control; it starts false.
		/// </summary>
		bool showClosed;
		public virtual bool ShowClosed {
			get => showClosed;
			set => SetField(ref showClosed, value);
		}
	}
}
