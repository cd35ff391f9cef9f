/*
 * Holds the session journal's filter values: an optional account, an optional database and a flag
 * that shows closed sessions. One builder creates two entity entries, bound to Account and
 * Database, so a choice in either entry sets the matching property. SessionsJournalViewModel reads
 * all three values each time it builds its query.
 */
using Autofac;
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

namespace Insider.Journal.ViewModels.Cloud
{
	public class SessionsFilterViewModel : JournalFilterViewModelBase<SessionsFilterViewModel>
	{
		public SessionsFilterViewModel (IJournalViewModel journalViewModel, INavigationManager navigation, ILifetimeScope autofacScope, IUnitOfWorkFactory unitOfWorkFactory = null) : base (journalViewModel, unitOfWorkFactory)
		{
			var builder = new CommonEEVMBuilderFactory<SessionsFilterViewModel>(journalViewModel, this, UoW, navigation, autofacScope);

			EntryAccount = builder.ForProperty(x => x.Account).MakeByType().Finish();
			EntryDatabase = builder.ForProperty(x => x.Database).MakeByType().Finish();
		}

		#region Свойства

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
		/// False by default, so a new journal shows only sessions that are not closed.
		/// </summary>
		bool showClosed;
		public virtual bool ShowClosed {
			get => showClosed;
			set => SetField(ref showClosed, value);
		}

		public EntityEntryViewModel<Account> EntryAccount { get; private set; }
		public EntityEntryViewModel<Database> EntryDatabase { get; private set; }
		#endregion
	}
}
