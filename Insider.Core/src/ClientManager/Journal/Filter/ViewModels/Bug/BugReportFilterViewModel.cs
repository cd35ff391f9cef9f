/*
 * Holds the filter state for a bug report journal: a product, a version, a status, stack-trace
 * text and a switch for unsupported versions. Active products are loaded once in the constructor,
 * but the version list is queried afresh on every read from the chosen product and status. A
 * change to the product, the status or the switch raises a change notice for Versions so bound
 * lists reload, and a product change also clears the chosen version.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Autofac;
using QS.DomainModel.Entity;
using QS.DomainModel.UoW;
using QS.Navigation;
using QS.Project.Journal;
using QS.ViewModels.Control.EEVM;
using BRAVEBEX.Inside.Domain.Bug;
using BRAVEBEX.Inside.Domain.Production;
using Insider.Repository.Bug;
using Insider.Repository.Production;

namespace ClientManager.Journal.Filter.ViewModels.Bug
{
	public class BugReportFilterViewModel : JournalFilterViewModelBase<BugReportFilterViewModel>
	{
		readonly BugReportRepository bugReportRepository;

		public BugReportFilterViewModel(
			JournalViewModelBase journalViewModel,
			BugReportRepository bugReportRepository,
			ProductRepository productRepository, 
			INavigationManager navigation, 
			ILifetimeScope autofacScope,
			IUnitOfWorkFactory unitOfWorkFactory = null) : 
			base(journalViewModel, unitOfWorkFactory) 
		{
			this.bugReportRepository = bugReportRepository ?? throw new ArgumentNullException(nameof(bugReportRepository));
			// Products is a fixed snapshot taken through this filter's own unit of work, so a
			// product activated later appears only in a newly built filter.
			Products = productRepository.GetActiveProducts(UoW).ToArray();

			var builder = new CommonEEVMBuilderFactory<BugReportFilterViewModel>(journalViewModel, this, UoW, navigation, autofacScope);
		}

		public Product[] Products { get; private set; }

		/// <summary>
		/// Recomputed on every read; without a product no version is filtered out, and a version
		/// that is not a dotted number sorts first.
		/// </summary>
		public System.Collections.Generic.IList<string> Versions => bugReportRepository.GetProductVersions(UoW, Product, Status)
			.Where(x => ShowNotSupport || String.IsNullOrEmpty(Product?.NotSupportVersionRegexp) || !Regex.IsMatch(x, Product.NotSupportVersionRegexp))
			.OrderBy(x => System.Version.TryParse(x, out var parsed) ? parsed : null)
			.ToList();

		private bool showNotSupport;
		/// <summary>
		/// Показывать элементы, попадающие под регулярное выражения для версии более не поддерживаемой и позволяющие пользователю идентифицировать версию
		/// </summary>
		[PropertyChangedAlso(nameof(Versions))]
		public virtual bool ShowNotSupport {
			get => showNotSupport;
			set => SetField(ref showNotSupport, value);
		}

		/// <summary>
		/// The version field is usable only once a product is chosen; the Product setter raises
		/// this notice itself because nothing else would.
		/// </summary>
		public bool SensitiveVersion => Product != null;

		private Product product;
		public virtual Product Product {
			get => product;
			set {
				SetField(ref product, value);
				OnPropertyChanged(nameof(SensitiveVersion));
				OnPropertyChanged(nameof(Versions));
				// Cleared after the notices so that a version picked for the previous product does
				// not stay as the filter value.
				Version = null;
			}
		}

		private string version;
		public virtual string Version {
			get => version;
			set => SetField(ref version, value);
		}

		/// <summary>
		/// Starts at New, so the first version list covers new reports; the attribute makes a
		/// status change reload Versions.
		/// </summary>
		private BugStatus? status = BugStatus.New;
		[PropertyChangedAlso(nameof(Versions))]
		public virtual BugStatus? Status {
			get => status;
			set => SetField(ref status, value);
		}

		private string stackTrace;
		public virtual string StackTrace {
			get => stackTrace;
			set => SetField(ref stackTrace, value);
		}
	}
}
