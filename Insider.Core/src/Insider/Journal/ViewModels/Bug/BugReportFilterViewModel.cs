/*
 * Holds the filter settings for a bug-report journal: product, bug status, product version,
 * stack-trace text and a flag for showing unsupported versions. The product list is read once,
 * when the filter is built, and the status list comes from the enum. The version list is fetched
 * from the repository again on each read of Versions, using the current Product and Status.
 * Product, Status and ShowNotSupport raise change notices for Versions, so bound views re-read it.
 * Changing Product also clears Version. Each clear command resets one field, and the version one
 * is enabled only while a version is set.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Autofac;
using QS.Commands;
using QS.DomainModel.Entity;
using QS.DomainModel.UoW;
using BRAVEBEX.Inside.Domain;
using BRAVEBEX.Inside.Domain.Bug;
using BRAVEBEX.Inside.Domain.Cloud;
using BRAVEBEX.Inside.Domain.Production;
using QS.Journal;
using QS.Navigation;
using QS.Project.Journal;
using QS.ViewModels.Control.EEVM;
using Insider.Repository.Bug;
using Insider.Repository.Production;

namespace Insider.Journal.ViewModels.Bug
{
	public class BugReportFilterViewModel : JournalFilterViewModelBase<BugReportFilterViewModel>
	{
		private readonly BugReportRepository bugReportRepository;

		public BugReportFilterViewModel (
			IJournalViewModel journalViewModel, 
			BugReportRepository bugReportRepository, 
			ProductRepository productRepository,
			INavigationManager navigation,
			ILifetimeScope autofacScope, 
			IUnitOfWorkFactory unitOfWorkFactory = null) : base (journalViewModel, unitOfWorkFactory)
		{
			this.bugReportRepository = bugReportRepository ?? throw new ArgumentNullException (nameof (bugReportRepository));
			// The product list is loaded once through the base class's unit of work and turned
			// into an array, so products that become active later appear only in a newly built
			// filter.
			this.Products = productRepository.GetActiveProducts (UoW).ToArray ();
			var builder = new CommonEEVMBuilderFactory<BugReportFilterViewModel> (journalViewModel, this, UoW, navigation, autofacScope);

			// Setting Status to null differs from the initial value, New: GetProductVersions then
			// receives a null status.
			ClearStatusCommand = new DelegateCommand (() => {
				this.Status = null;
			});
			ClearProductCommand = new DelegateCommand (() => {
				this.Product = null;
			});
			// The second delegate is the can-execute check, so the clear-version button is
			// disabled while no version is set.
			ClearVersionCommand = new DelegateCommand (() => {
				this.Version = null;
			}, () => Version != null);
			// This makes the command re-check its can-execute state whenever Version raises a
			// change notice. Without it, the button would keep the state it had when first
			// queried.
			ClearVersionCommand
				.CanExecuteChangedWith (this, x => x.Version);
			ClearStackTraceCommand = new DelegateCommand (() => {
				// Clearing sets an empty string, while a new filter starts with null, so code
				// reading StackTrace can receive either.
				this.StackTrace = String.Empty;
			});
		}

		#region Команды
		public DelegateCommand ClearStatusCommand { get; }
		public DelegateCommand ClearProductCommand { get; }
		public DelegateCommand ClearVersionCommand { get; }
		public DelegateCommand ClearStackTraceCommand { get; }
		#endregion

		#region Данные для комбобоксов
		public Product[] Products { get; private set; }

		/// <summary>
		/// All values of BugStatus, in the order of their underlying numbers.
		/// </summary>
		public BugStatus[] Statuses { get; } = (BugStatus[]) Enum.GetValues (typeof (BugStatus));

		/// <summary>
		/// Nothing is cached. Each read calls GetProductVersions with the current Product, which
		/// may be null, and Status. The result is then filtered against the product's
		/// unsupported-version pattern and sorted.
		/// </summary>
		public System.Collections.Generic.IList<string> Versions {
			get {
				var newVersions = bugReportRepository.GetProductVersions (UoW, Product, Status);
				var filteredVersions = newVersions.Where (x => {
					// Versions matching the product's unsupported pattern are dropped unless
					// ShowNotSupport is on or no product with a pattern is chosen.
					if (ShowNotSupport || String.IsNullOrEmpty (Product?.NotSupportVersionRegexp))
						return true;
					// IsMatch is not anchored, so the pattern matches anywhere in the version
					// string unless it anchors itself. For example, the pattern "^1\." drops "1.4"
					// and keeps "2.1".
					return !Regex.IsMatch (x, Product.NotSupportVersionRegexp);
				});
				// A version that is not a dotted number (e.g. "2.0-beta") sorts first.
				return filteredVersions
					.OrderBy (x => System.Version.TryParse (x, out var parsed) ? parsed : null)
					.ToList ();
			}
		}
		#endregion

		#region Внутренние свойства

		bool showNotSupport;
		/// <summary>
		/// Versions is named as a dependent property, so turning this flag on or off refreshes the
		/// version list.
		/// </summary>
		[PropertyChangedAlso (nameof (Versions))]
		public virtual bool ShowNotSupport {
			get => showNotSupport;
			set => SetField (ref showNotSupport, value);
		}

		/// <summary>
		/// Version selection is enabled only once a product is chosen. Because this value is
		/// computed, the Product setter raises its notice itself.
		/// </summary>
		public bool SensitiveVersion => Product != null;

		Product product;
		public virtual Product Product {
			get => product;
			// The lines after SetField run on every assignment, even one that repeats the current
			// product, so choosing the same product again still clears Version. Versions is
			// notified before Version is reset.
			set {
				SetField (ref product, value);
				OnPropertyChanged (nameof (SensitiveVersion));
				OnPropertyChanged (nameof (Versions));
				Version = null;
			}
		}

		string version;
		public virtual string Version {
			get => version;
			set => SetField (ref version, value);
		}

		/// <summary>
		/// Starts at New, so the first version list only covers reports with that status.
		/// </summary>
		BugStatus? status = BugStatus.New;
		[PropertyChangedAlso (nameof (Versions))]
		public virtual BugStatus? Status {
			get => status;
			set => SetField (ref status, value);
		}

		string stackTrace;
		public virtual string StackTrace {
			get => stackTrace;
			set => SetField (ref stackTrace, value);
		}
		#endregion
	}
}
