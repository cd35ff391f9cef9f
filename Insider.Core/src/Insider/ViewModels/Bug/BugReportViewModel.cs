/*
 * Edits one bug report through the base entity dialog's Entity and unit of work, keeping no copies
 * of its fields. The stack trace segments are built once in the constructor, while the log
 * segments are rebuilt from the selected message each time they are read.
 */
using System;
using System.Collections.Generic;
using QS.Commands;
using QS.Dialog;
using QS.DomainModel.Entity;
using QS.DomainModel.UoW;
using QS.Navigation;
using QS.Project.Domain;
using QS.Validation;
using QS.ViewModels.Dialog;
using BRAVEBEX.Inside.Domain.Bug;

namespace Insider.ViewModels.Bug
{
	/// <summary>
	/// Bug report dialog: status, fixed version and comment are edited; the stack trace and the log
	/// of the selected message are shown as styled segments.
	/// </summary>
	public class BugReportViewModel : EntityDialogViewModelBase<BugReport>
	{
		public BugReportViewModel(IEntityUoWBuilder uowBuilder, IUnitOfWork unitOfWork, INavigationManager navigation,
		                          IClipboardService clipboard, IValidator validator = null) : base(uowBuilder, unitOfWork, navigation, validator)
		{
			// The stack trace does not change in the dialog, so it is formatted once.
			StackTraceSegments = BugReportTextFormatter.FormatStackTrace(Entity.StackTrace);
			// Copies the report's id as decimal text, the same number ReportId shows.
			CopyReportNumberCommand = new DelegateCommand(() => clipboard.SetText(Entity.Id.ToString()));
		}

		public DelegateCommand CopyReportNumberCommand { get; }

		/// <summary>
		/// All BugStatus values in declaration order, as the choices for Status.
		/// </summary>
		public BugStatus[] Statuses { get; } = (BugStatus[])Enum.GetValues(typeof(BugStatus));

		/// <summary>
		/// Status, FixedInVersion and Comments write straight to the entity and then raise
		/// PropertyChanged for the view model's own property, since bindings here watch the view
		/// model rather than the entity.
		/// </summary>
		public virtual BugStatus Status {
			get => Entity.Status;
			set { Entity.Status = value; OnPropertyChanged(); }
		}

		public virtual string FixedInVersion {
			get => Entity.FixedInVersion;
			set { Entity.FixedInVersion = value; OnPropertyChanged(); }
		}

		public virtual string Comments {
			get => Entity.Comments;
			set { Entity.Comments = value; OnPropertyChanged(); }
		}

		public int ReportId => Entity.Id;
		/// <summary>
		/// A missing product gives an empty name, e.g. " Pro v.1.2"; the edition and version are
		/// inserted as they are.
		/// </summary>
		public string ProductTitle => $"{Entity.Product?.Name} {Entity.Edition} v.{Entity.VersionString}";
		public string CreatedText => Entity.Created.ToString("g");
		public string LastUpdateText => Entity.LastUpdate.ToString("g");
		public string ReportersEmails => Entity.ReportersEmails;
		public string Description => Entity.Description;
		public IList<BugReportMessage> Messages => Entity.Messages;

		BugReportMessage selectedMessage;
		/// <summary>
		/// Selecting a message also announces LogSegments, which FormatLog builds again from that
		/// message's log on every read; with no selection FormatLog gets null.
		/// </summary>
		[PropertyChangedAlso(nameof(LogSegments))]
		public virtual BugReportMessage SelectedMessage {
			get => selectedMessage;
			set => SetField(ref selectedMessage, value);
		}

		public IReadOnlyList<BugTextSegment> StackTraceSegments { get; }

		public IReadOnlyList<BugTextSegment> LogSegments => BugReportTextFormatter.FormatLog(SelectedMessage?.LogContent);
	}
}
