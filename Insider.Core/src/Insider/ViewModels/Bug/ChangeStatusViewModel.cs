/*
 * Modal dialog that sets one chosen status, and optionally a stamped comment, on a batch of bug
 * reports. The constructor seeds Status from the first report. Confirm reloads the reports by id
 * in a new unit of work, updates and saves each one, commits once, then closes the dialog.
 * FormatComment and AppendComment build the text that Confirm adds to each report's comment log.
 */
using System;
using System.Linq;
using QS.Commands;
using QS.DomainModel.UoW;
using BRAVEBEX.Inside.Domain.Bug;
using QS.Navigation;
using QS.Services;
using QS.ViewModels.Dialog;

namespace Insider.ViewModels.Bug
{
    public class ChangeStatusViewModel : WindowDialogViewModelBase
    {
        private readonly IUnitOfWorkFactory unitOfWorkFactory;
        private readonly IUserService userService;
        private readonly BugReport[] bugs;

        private BugStatus status;
        private string comment;

        public BugStatus[] Statuses { get; } = (BugStatus[])Enum.GetValues(typeof(BugStatus));

        public ChangeStatusViewModel(
            BugReport[] bugs,
            IUnitOfWorkFactory unitOfWorkFactory,
            IUserService userService,
            INavigationManager navigation) : base(navigation)
        {
            this.bugs = bugs ?? throw new ArgumentNullException(nameof(bugs));
            this.unitOfWorkFactory = unitOfWorkFactory ?? throw new ArgumentNullException(nameof(unitOfWorkFactory));
            this.userService = userService ?? throw new ArgumentNullException(nameof(userService));

            Title = "Изменить статус";
            IsModal = true;

            // First() throws on an empty array, so at least one report must be passed in.
            Status = bugs.First().Status;
            ConfirmCommand = new DelegateCommand(Confirm);
            CancelCommand = new DelegateCommand(Cancel);
        }

        public DelegateCommand ConfirmCommand { get; }
        public DelegateCommand CancelCommand { get; }

        public virtual BugStatus Status
        {
            get => status;
            set => SetField(ref status, value);
        }

        public virtual string Comment
        {
            get => comment;
            set => SetField(ref comment, value);
        }

        public int BugCount => bugs.Length;

        public void Confirm()
        {
            // Only the ids are kept; the reports are fetched again inside the new unit of work
            // rather than saving the passed instances.
            int[] ids = bugs.Select(b => b.Id).ToArray();

            // Formatted once so every report receives the same timestamped line.
            var commentToSave = FormatComment(Comment);

            using (var uow = unitOfWorkFactory.Create("Обновление статуса из журнала")) {
                foreach(var bug in uow.GetAll<BugReport>().Where(bug => ids.Contains(bug.Id)).ToArray()) {
                    bug.Status = Status;

                    if(!string.IsNullOrEmpty(commentToSave)) {
                        bug.Comments = AppendComment(bug.Comments, commentToSave);
                    }

                    uow.Save(bug);
                }

                // One commit for the whole batch, after every report has been saved.
                uow.Commit();
            }

            Close(false, CloseSource.Save);
        }

        public void Cancel()
        {
            Close(false, CloseSource.Cancel);
        }

        private string FormatComment(string text)
        {
            // A blank comment becomes null, which Confirm treats as nothing to append.
            if(string.IsNullOrWhiteSpace(text)) {
                return null;
            }

            var currentUser = userService.GetCurrentUser();
            // Name is preferred, then Login; a missing user or empty values fall through to the
            // fixed placeholder.
            string userName = string.IsNullOrWhiteSpace(currentUser?.Name) ? currentUser?.Login : currentUser.Name;
            if(string.IsNullOrWhiteSpace(userName)) {
                userName = "Пользователь";
            }

            // Local time as day.month.year hours:minutes, then the user and the trimmed text.
            return $"{DateTime.Now:dd.MM.yyyy HH:mm} - {userName}: {text.Trim()}";
        }

        private string AppendComment(string currentComments, string commentToAdd)
        {
            if(string.IsNullOrWhiteSpace(currentComments)) {
                return commentToAdd;
            }

            // TrimEnd drops trailing whitespace and newlines so entries stay one per line.
            return $"{currentComments.TrimEnd()}{Environment.NewLine}{commentToAdd}";
        }
    }
}
