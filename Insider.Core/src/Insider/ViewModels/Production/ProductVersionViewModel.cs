/*
 * Edits a ProductVersion. The version is typed as text and parsed with System.Version into the
 * entity's four numeric version fields, with VersionIsCorrect showing whether the text parses. Two
 * commands open the installer and news links. The installer link may contain a placeholder that is
 * replaced by the current version text, so that command is re-checked when either the link or the
 * text changes.
 */
using System;
using Autofac;
using QS.Commands;
using QS.DomainModel.UoW;
using BRAVEBEX.Inside.Domain.Production;
using QS.Navigation;
using QS.Project.Domain;
using QS.Utilities.Processes;
using QS.Validation;
using QS.ViewModels.Control.EEVM;
using QS.ViewModels.Dialog;

namespace Insider.ViewModels.Production {
    public class ProductVersionViewModel : EntityDialogViewModelBase<ProductVersion> {

		/// <summary>
		/// Placeholder in LinkInstall that InstallerUrl replaces with VersionText.
		/// </summary>
		const string versionTemplate = "{version}";

		#region Свойства для View

		public UpdateChannel[] Channels { get; } = (UpdateChannel[])System.Enum.GetValues(typeof(UpdateChannel));
        public DbUpdateRequired[] DbUpdateRequirements { get; } = (DbUpdateRequired[])System.Enum.GetValues(typeof(DbUpdateRequired));

        #endregion

        #region Действия View

        public ProductVersionViewModel(
						IEntityUoWBuilder uowBuilder,
						IUnitOfWork unitOfWork,
						INavigationManager navigation,
						ILifetimeScope autofacScope,
						IValidator validator = null) : base(uowBuilder, unitOfWork, navigation, validator) {
			var entryBuilder = new CommonEEVMBuilderFactory<ProductVersion>(this, Entity, UoW, navigation) {
				AutofacScope = autofacScope
			};

			ProductEntryViewModel = entryBuilder.ForProperty(x => x.Product).MakeByType().Finish();

			// The backing fields are set directly, so opening the dialog does not rewrite the
			// entity's numeric version fields.
			versionText = Entity.TextVersion;
			versionIsCorrect = Version.TryParse(versionText, out _);

			// Enabled only when the resolved URL is a well-formed absolute URI.
			OpenInstallerLinkCommand = new DelegateCommand(() => OpenHelper.OpenUrl(InstallerUrl), () => IsLink(InstallerUrl));
			OpenInstallerLinkCommand.CanExecuteChangedWith(Entity, x => x.LinkInstall);
			// The resolved URL depends on VersionText, so a text change must re-check the command.
			OpenInstallerLinkCommand.CanExecuteChangedWith(this, x => x.VersionText);

			OpenNewsLinkCommand = new DelegateCommand(() => OpenHelper.OpenUrl(Entity.LinkNews), () => IsLink(Entity.LinkNews));
			OpenNewsLinkCommand.CanExecuteChangedWith(Entity, x => x.LinkNews);
		}

		public DelegateCommand OpenInstallerLinkCommand { get; }

		public DelegateCommand OpenNewsLinkCommand { get; }

		/// <summary>
		/// Null when LinkInstall is null, and IsLink then returns false.
		/// </summary>
		string InstallerUrl => Entity.LinkInstall?.Replace(versionTemplate, VersionText);

		private static bool IsLink(string text) => Uri.IsWellFormedUriString(text, UriKind.Absolute);

        #endregion

        #region Автоматические свойства

        private string versionText;
        public virtual string VersionText {
			get => versionText;
            set {
                if(SetField(ref versionText, value)) {
                    // Parsing needs at least major.minor; missing parts come back as -1 and are
                    // stored as 0, so "1.2" gives 1, 2, 0, 0.
                    if(Version.TryParse(value, out Version result)) {
						VersionIsCorrect = true;
						Entity.VersionMajor = (uint)result.Major;
						Entity.VersionMinor = (uint)result.Minor;
						Entity.VersionBuild = (uint)(result.Build < 0 ? 0 : result.Build);
						Entity.VersionRevision = (uint)(result.Revision < 0 ? 0 : result.Revision);
                    } else {
						// On a parse failure the entity keeps its previous numeric version fields.
						VersionIsCorrect = false;
                    }
                }
            }
        }

        bool versionIsCorrect;
        public virtual bool VersionIsCorrect {
            get => versionIsCorrect;
            set => SetField(ref versionIsCorrect, value);
        }

		#endregion

		public void CopyProductVersionFrom(int versionId) {
			var version = UoW.GetById<ProductVersion>(versionId);

			Entity.FillProductVersionFrom(version);

			// Resyncs the text and VersionIsCorrect with the copied fields; if the text is
			// unchanged, SetField returns false and nothing is reparsed.
			VersionText = Entity.TextVersion;
		}

		#region Свойства View

		public EntityEntryViewModel<Product> ProductEntryViewModel { get; }

		#endregion
	}
}
