/*
 * Holds the filter state for a cloud user journal with one criterion, the Account. The Account is
 * edited through an entity entry that the constructor builds for that property.
 */
using Autofac;
using QS.DomainModel.UoW;
using QS.Navigation;
using QS.Project.Journal;
using QS.ViewModels.Control.EEVM;
using BRAVEBEX.Inside.Domain.Cloud;

namespace ClientManager.Journal.Filter.ViewModels.Cloud
{
	public class CloudUserFilterViewModel : JournalFilterViewModelBase<CloudUserFilterViewModel>
	{
		public EntityEntryViewModel<Account> AccountEntry;

		public CloudUserFilterViewModel(
			JournalViewModelBase journalViewModel, 
			INavigationManager navigation,
			ILifetimeScope autofacScope,
			IUnitOfWorkFactory unitOfWorkFactory = null
		) : base(journalViewModel, unitOfWorkFactory) 
		{
			var builder = new CommonEEVMBuilderFactory<CloudUserFilterViewModel>(journalViewModel, this, UoW, navigation, autofacScope);

			AccountEntry = builder.ForProperty(x => x.Account)
				.MakeByType()
				.Finish();
		}

		Account account;
		public virtual Account Account {
			get => account;
			set => SetField(ref account, value);
		}

		/// <summary>
		/// Forwards to the entry's IsEditable, which lets a caller lock the account choice; it
		/// works from construction on, because the constructor always sets AccountEntry.
		/// </summary>
		public virtual bool CanChangeAccount
		{
			get => AccountEntry.IsEditable;
			set => AccountEntry.IsEditable = value;
		}
	}
}
