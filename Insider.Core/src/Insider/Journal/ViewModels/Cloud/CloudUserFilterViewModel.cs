/*
 * Holds the account chosen to narrow the cloud user journal, along with an entry control for
 * picking it. CanChangeAccount reads and writes the entry's IsEditable flag, so AccountEntry must
 * be built in the constructor before that property is used.
 */
using Autofac;
using QS.DomainModel.Entity;
using QS.DomainModel.UoW;
using BRAVEBEX.Inside.Domain.CRM;
using BRAVEBEX.Inside.Domain.Cloud;
using QS.Journal;
using QS.Project.Journal;
using QS.Navigation;
using QS.ViewModels.Control.EEVM;

namespace Insider.Journal.ViewModels.Cloud
{
	public class CloudUserFilterViewModel : JournalFilterViewModelBase<CloudUserFilterViewModel>
	{
		#region Свойства

		private Account account;
		public virtual Account Account {
			get => account;
			set => SetField(ref account, value);
		}

		public virtual bool CanChangeAccount {
			get => AccountEntry.IsEditable;
			set => AccountEntry.IsEditable = value;
		}

		#endregion

		public CloudUserFilterViewModel(
			IJournalViewModel journalViewModel,
			INavigationManager navigation,
			ILifetimeScope autofacScope,
			IUnitOfWorkFactory unitOfWorkFactory = null) : base(journalViewModel, unitOfWorkFactory)
		{
			// The entry uses the filter's own unit of work.
			var builder = new CommonEEVMBuilderFactory<CloudUserFilterViewModel> (journalViewModel, this, this.UoW, navigation, autofacScope);

			// The entry is bound to the Account property and picks its selector by entity type.
			AccountEntry = builder.ForProperty(x => x.Account).MakeByType().Finish();
		}


		#region EntityEntry

		public EntityEntryViewModel<Account> AccountEntry { get; private set; }
		#endregion
	}

}
