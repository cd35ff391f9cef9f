/*
 * Manages a database entity's logo: the user picks a local image, it is shown as a preview, and
 * the upload and deletion in storage wait until the database is saved. A valid picked file is held
 * in memory as pending data. Apply uploads it through the logo storage and writes the returned id
 * onto the entity. Remove and Apply both remember the id they replace, and CleanupObsolete deletes
 * that object later. Apply must run before the entity is persisted so the new id is stored.
 */
using System;
using NLog;
using QS.Commands;
using QS.Dialog;
using QS.ViewModels;
using BRAVEBEX.Inside.Domain.Cloud;
using Insider.Tools.Logo;

namespace Insider.ViewModels.Cloud
{
    public class DatabaseLogoViewModel : ViewModelBase
    {
        public DatabaseLogoViewModel(DatabaseViewModel databaseViewModel, LogoStorage storage,
                                     ILogoFilePicker filePicker, IInteractiveService interactive)
        {
            this.databaseViewModel = databaseViewModel ?? throw new ArgumentNullException(nameof(databaseViewModel));
            this.storage = storage ?? throw new ArgumentNullException(nameof(storage));
            this.filePicker = filePicker ?? throw new ArgumentNullException(nameof(filePicker));
            this.interactive = interactive ?? throw new ArgumentNullException(nameof(interactive));

            // Blocks a second file dialog while one is open; CanExecuteChangedWith re-evaluates
            // the command whenever IsBusy changes.
            ChooseCommand = new DelegateCommand(Choose, () => !IsBusy);
            ChooseCommand.CanExecuteChangedWith(this, x => x.IsBusy);
            RemoveCommand = new DelegateCommand(Remove, () => HasLogo);
            RemoveCommand.CanExecuteChangedWith(this, x => x.HasLogo);
            // Has no guard of its own; repeated runs are absorbed by the previewLoaded flag.
            LoadCommand = new DelegateCommand(LoadPreviewIfNeeded);
        }

        #region Commands

        public DelegateCommand ChooseCommand { get; }
        public DelegateCommand RemoveCommand { get; }
        public DelegateCommand LoadCommand { get; }

        #endregion

        #region Data access

        private Database Entity => databaseViewModel.Entity;

        public virtual byte[] Preview
        {
            get => preview;
            private set
            {
                if(SetField(ref preview, value)) {
                    // HasLogo is computed, so it needs its own notification, which also refreshes
                    // RemoveCommand.
                    OnPropertyChanged(nameof(HasLogo));
                }
            }
        }

        /// <summary>
        /// True for a pending or downloaded image, and also for an id still on the entity before
        /// its preview has arrived.
        /// </summary>
        public bool HasLogo => Preview != null || !String.IsNullOrEmpty(Entity.LogoId);

        public virtual bool IsBusy
        {
            get => isBusy;
            private set => SetField(ref isBusy, value);
        }

        public virtual string Status
        {
            get => status;
            private set => SetField(ref status, value);
        }

        #endregion

        #region Load / Choose / Remove

        private async void LoadPreviewIfNeeded()
        {
            if(previewLoaded || String.IsNullOrEmpty(Entity.LogoId)) {
                return;
            }
            // Set before the await, so a second run during the download returns early; it is never
            // reset, so a failed download is not retried.
            previewLoaded = true;
            try {
                var logoId = Entity.LogoId;
                var data = await System.Threading.Tasks.Task.Run(() => storage.DownloadAsync(logoId));
                // Drops a late result if the user picked a file or Remove cleared the id
                // meanwhile, so newer state is not overwritten.
                if(pendingData == null && Entity.LogoId == logoId) {
                    Preview = data;
                    // A null download is treated as the object missing from storage.
                    Status = data == null ? "Файл логотипа не найден в хранилище." : null;
                }
            } catch(Exception ex) {
                logger.Error(ex, "Не удалось загрузить логотип из S3.");
                Status = "Не удалось загрузить логотип: " + ex.Message;
            }
        }

        private async void Choose()
        {
            IsBusy = true;
            try {
                var path = await filePicker.PickImageAsync("Выберите логотип");
                // A null path means the dialog was cancelled, and nothing changes.
                if(path != null) {
                    SetPendingFile(path);
                }
            } catch(Exception ex) {
                logger.Error(ex, "Не удалось выбрать файл логотипа.");
                interactive.ShowMessage(ImportanceLevel.Error, "Не удалось выбрать файл логотипа: " + ex.Message);
            } finally {
                IsBusy = false;
            }
        }

        private void SetPendingFile(string path)
        {
            // Lower-casing lets ".PNG" match; a path with no extension gives an empty string and
            // is rejected.
            var extension = System.IO.Path.GetExtension(path).ToLowerInvariant();
            if(Array.IndexOf(extensions, extension) < 0) {
                interactive.ShowMessage(ImportanceLevel.Warning, "Поддерживаются файлы PNG, JPG и WebP.");
                return;
            }
            var fileInfo = new System.IO.FileInfo(path);
            // Checked before reading the whole file: 2097152 bytes is 2 MiB, and the message shows
            // 2097152 / 1048576 = 2.
            if(fileInfo.Length > MaxLogoSize) {
                interactive.ShowMessage(ImportanceLevel.Warning,
                                        String.Format("Размер файла не должен превышать {0} МБ.", MaxLogoSize / 1048576));
                return;
            }
            pendingData = System.IO.File.ReadAllBytes(path);
            // ".jpg" and ".jpeg" both fall through to image/jpeg.
            pendingContentType = extension == ".png" ? "image/png"
                : extension == ".webp" ? "image/webp" : "image/jpeg";
            Preview = pendingData;
            Status = "Выбран файл " + fileInfo.Name + ", он будет загружен при сохранении базы.";
        }

        private void Remove()
        {
            pendingData = null;
            Preview = null;
            if(!String.IsNullOrEmpty(Entity.LogoId)) {
                // The entity loses its id at once, but the id is kept so CleanupObsolete can
                // delete the stored object later.
                obsoleteLogoId = Entity.LogoId;
                Entity.LogoId = null;
                Status = "Логотип будет удалён при сохранении базы.";
            } else {
                Status = null;
            }
            // Needed when Preview was already null, since SetField then raised nothing although
            // LogoId changed.
            OnPropertyChanged(nameof(HasLogo));
        }

        #endregion

        #region Save integration

        public void Apply()
        {
            // With no file chosen since the last Apply, the entity is left unchanged.
            if(pendingData == null) {
                return;
            }
            try {
                var data = pendingData;
                var contentType = pendingContentType;
                // The upload runs on a thread-pool thread and the caller blocks on it, so the
                // awaited continuation does not need the blocked UI thread.
                var newLogoId = System.Threading.Tasks.Task.Run(async () => {
                    using(var stream = new System.IO.MemoryStream(data)) {
                        return await storage.UploadAsync(stream, contentType);
                    }
                }).GetAwaiter().GetResult();
                // If an earlier Remove already cleared LogoId, its remembered obsolete id stays
                // untouched.
                if(!String.IsNullOrEmpty(Entity.LogoId)) {
                    obsoleteLogoId = Entity.LogoId;
                }
                Entity.LogoId = newLogoId;
                pendingData = null;
                Status = null;
            } catch(Exception ex) {
                logger.Error(ex, "Не удалось загрузить логотип в S3.");
                // pendingData is still set here, so a later Apply uploads the same file again.
                throw new InvalidOperationException("Не удалось загрузить логотип: " + ex.Message, ex);
            }
        }

        public void CleanupObsolete()
        {
            var logoId = obsoleteLogoId;
            if(String.IsNullOrEmpty(logoId)) {
                return;
            }
            // Cleared before deleting, so a failed delete is only logged and never retried.
            obsoleteLogoId = null;
            try {
                System.Threading.Tasks.Task.Run(() => storage.DeleteAsync(logoId)).GetAwaiter().GetResult();
            } catch(Exception ex) {
                logger.Warn(ex, "Не удалось удалить старый логотип " + logoId + " из S3.");
            }
        }

        #endregion

        private const int MaxLogoSize = 2097152;
        private static Logger logger = LogManager.GetCurrentClassLogger();
        private static readonly string[] extensions = { ".png", ".jpg", ".jpeg", ".webp" };

        private readonly DatabaseViewModel databaseViewModel;
        private readonly LogoStorage storage;
        private readonly ILogoFilePicker filePicker;
        private readonly IInteractiveService interactive;
        private byte[] pendingData;
        private string pendingContentType;
        private string obsoleteLogoId;
        private bool previewLoaded;
        private byte[] preview;
        private bool isBusy;
        private string status;
    }
}
