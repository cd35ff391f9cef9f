/*
 * Holds the product version journal's filter state: a chosen product plus optional start and end
 * dates. Each property setter goes through SetField so that changes are announced, and the
 * constructor builds ProductEntry, the selection control bound to Product.
 */
using System;
using QS.DomainModel.Entity;
using QS.DomainModel.NotifyChange;
using QS.DomainModel.UoW;
using BRAVEBEX.Inside.Domain.Production;
using QS.Journal;
using QS.Navigation;
using Autofac;
using QS.Project.Journal;
using QS.ViewModels.Control.EEVM;

namespace Insider.Journal.ViewModels.Production
{
	public class ProductVersionFilterViewModel : JournalFilterViewModelBase<ProductVersionFilterViewModel>
	{
		public ProductVersionFilterViewModel(IJournalViewModel journalViewModel, INavigationManager navigation, ILifetimeScope autofacScope, IUnitOfWorkFactory unitOfWorkFactory = null) : base(journalViewModel, unitOfWorkFactory)
		{
			// The builder uses the unit of work set up by the base constructor.
			CommonEEVMBuilderFactory<ProductVersionFilterViewModel> builder = new CommonEEVMBuilderFactory<ProductVersionFilterViewModel>(journalViewModel, this, UoW, navigation, autofacScope);

			// Binds the entry to the Product property, so a product picked in the entry is written
			// back through the Product setter and raises its notification.
			ProductEntry = builder.ForProperty(x => x.Product).MakeByType().Finish();
		}

		Product product;
		public virtual Product Product {
			get => product;
			set => SetField(ref product, value);
		}

		public EntityEntryViewModel<Product> ProductEntry { get; private set; }

		/// <summary>
		/// A null date in either StartDate or EndDate means the range has no bound on that side.
		/// </summary>
		DateTime? startDate;
		public virtual DateTime? StartDate {
			get => startDate;
			set => SetField(ref startDate, value);
		}

		DateTime? endDate;
		public virtual DateTime? EndDate {
			get => endDate;
			set => SetField(ref endDate, value);
		}
	}
}
