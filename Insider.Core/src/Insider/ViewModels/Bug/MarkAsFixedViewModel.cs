/*
 * Works in two steps: the constructor gathers the distinct reporter addresses of all the reports
 * into unticked RecipientList items, and Confirm commits status and version for every report
 * before sending one message to the ticked addresses. The dialog closes as saved even when sending
 * fails, with only a warning shown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using NLog;
using QS.Commands;
using QS.Dialog;
using QS.DomainModel.Entity;
using QS.DomainModel.UoW;
using QS.Navigation;
using QS.ViewModels.Dialog;
using BRAVEBEX.Cloud.Email.DesktopClient;
using BRAVEBEX.Inside.Domain.Bug;

namespace Insider.ViewModels.Bug
{
	/// <summary>
	/// Marks the chosen reports fixed in one unit of work and, for the reporters ticked in the
	/// list, e-mails them the problem description.
	/// </summary>
	public class MarkAsFixedViewModel : WindowDialogViewModelBase
	{
		static Logger logger = LogManager.GetCurrentClassLogger();
		/// <summary>
		/// The reports as handed in; Confirm uses only their ids and the first one's product, and
		/// the constructor reads their reporter e-mails.
		/// </summary>
		private readonly BugReport[] bugs;
		private readonly IUnitOfWorkFactory unitOfWorkFactory;
		private readonly DesktopEmailSenderClient emailSender;
		private readonly IInteractiveService interactive;
		private string fixedInVersion;
		private string problemDescription;

		public MarkAsFixedViewModel(BugReport[] bugs, IUnitOfWorkFactory unitOfWorkFactory, DesktopEmailSenderClient emailSender,
		                            IInteractiveService interactive, INavigationManager navigation) : base(navigation)
		{
			this.bugs = bugs ?? throw new ArgumentNullException(nameof(bugs));
			this.unitOfWorkFactory = unitOfWorkFactory ?? throw new ArgumentNullException(nameof(unitOfWorkFactory));
			this.emailSender = emailSender ?? throw new ArgumentNullException(nameof(emailSender));
			this.interactive = interactive ?? throw new ArgumentNullException(nameof(interactive));

			Title = "Исправлено";
			IsModal = true;

			// Reporters' e-mails are kept as one text per report, separated by commas, semicolons or spaces.
			RecipientsViewModel = new RecipientList(bugs.SelectMany(b => (b.ReportersEmails ?? "").Split(new[] { ',', ';', ' ', '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries))
				.Distinct(StringComparer.OrdinalIgnoreCase));
			ConfirmCommand = new DelegateCommand(Confirm);
			CancelCommand = new DelegateCommand(() => Close(false, CloseSource.Cancel));
		}

		public DelegateCommand ConfirmCommand { get; }
		public DelegateCommand CancelCommand { get; }

		public int BugCount => bugs.Length;

		public virtual string FixedInVersion {
			get => fixedInVersion;
			set => SetField(ref fixedInVersion, value);
		}

		public virtual string ProblemDescription {
			get => problemDescription;
			set => SetField(ref problemDescription, value);
		}

		/// <summary>
		/// Addresses are compared ignoring case and the first spelling is kept: report texts "ann;
		/// bob" and "ANN,cid" give ann, bob and cid, all unticked at first.
		/// </summary>
		public RecipientList RecipientsViewModel { get; }

		/// <summary>
		/// True once any address was found, ticked or not; nothing is sent unless at least one is
		/// ticked.
		/// </summary>
		public bool CanNotifyUsers => RecipientsViewModel.Items.Any();

		public void Confirm()
		{
			// Reports are loaded again by id in a new unit of work and changed there, so ids no
			// longer in the database are skipped and all the changes are committed together.
			int[] ids = bugs.Select(b => b.Id).ToArray();
			using(var uow = unitOfWorkFactory.Create("Отметка исправленных ошибок")) {
				foreach(var bug in uow.GetAll<BugReport>().Where(bug => ids.Contains(bug.Id)).ToArray()) {
					bug.Status = BugStatus.Fixed;
					bug.FixedInVersion = FixedInVersion;
					uow.Save(bug);
				}
				// The commit comes before sending, so a failed e-mail never undoes the marks.
				uow.Commit();
			}

			// Only ticked addresses are mailed, all passed to a single SendAsync call.
			var to = RecipientsViewModel.Items.Where(x => x.Selected).Select(x => x.Title).ToArray();
			// Recipients exist only if some report had addresses, so bugs is not empty here and
			// bugs[0] below exists.
			if(to.Any()) {
				try {
					// The sender is named after the product of the first report.
					string sender = bugs[0].Product?.Name ?? "Insider";
					// Starting SendAsync on the thread pool means its continuations do not need
					// the caller's synchronization context, which is blocked while waiting;
					// GetResult rethrows the original exception, so ex.Message below is the
					// sender's own message.
					Task.Run(() => emailSender.SendAsync(sender, to, $"Ошибка исправлена в версии {FixedInVersion}", ProblemDescription)).GetAwaiter().GetResult();
				} catch(Exception ex) {
					logger.Error(ex, "Не удалось отправить уведомления.");
					// The fixes are already committed at this point, so only the user is told, and
					// the dialog still closes as saved.
					interactive.ShowMessage(ImportanceLevel.Warning, "Ошибки отмечены, но уведомления не отправлены: " + ex.Message);
				}
			}
			Close(false, CloseSource.Save);
		}
	}

	/// <summary>
	/// Items of a ChoiceListView: each e-mail with its check box.
	/// </summary>
	public class RecipientList
	{
		/// <summary>
		/// Each address becomes one unticked Recipient, and the list is fixed once built.
		/// </summary>
		public RecipientList(IEnumerable<string> emails) { Items = emails.Select(x => new Recipient { Title = x }).ToList(); }
		public IList<Recipient> Items { get; }
	}

	public class Recipient : PropertyChangedBase
	{
		bool selected;
		/// <summary>
		/// Title is the e-mail address itself and is what Confirm sends to.
		/// </summary>
		public string Title { get; set; }
		public virtual bool Selected {
			get => selected;
			set => SetField(ref selected, value);
		}
	}
}
