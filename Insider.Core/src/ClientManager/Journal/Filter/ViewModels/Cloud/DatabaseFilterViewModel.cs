/*
 * Holds the filter state for a database journal with one criterion, the Account. The Account is
 * edited through an entity entry that the constructor builds from the property's type, and the
 * entry writes its choice back through the property, whose SetField raises the change notice.
 */
using Autofac;
using QS.DomainModel.UoW;
using QS.Navigation;
using QS.Project.Journal;
using QS.ViewModels.Control.EEVM;
using BRAVEBEX.Inside.Domain.Cloud;

namespace ClientManager.Journal.Filter.ViewModels.Cloud
{
	public class DatabaseFilterViewModel : JournalFilterViewModelBase<DatabaseFilterViewModel>
	{
		public EntityEntryViewModel<Account> EntryAccount;
		public DatabaseFilterViewModel(
			JournalViewModelBase journalViewModel,
			INavigationManager navigation,
			ILifetimeScope autofacScope,
			IUnitOfWorkFactory unitOfWorkFactory = null
		) : base(journalViewModel, unitOfWorkFactory)
		{
			var builder = new CommonEEVMBuilderFactory<DatabaseFilterViewModel>(journalViewModel, this, UoW, navigation, autofacScope);

			EntryAccount = builder.ForProperty(x => x.Account)
								   .MakeByType()
								   .Finish();
		}

		Account account;
		public Account Account
		{
			get => account;
			set => SetField(ref account, value);
		}
	}
}
