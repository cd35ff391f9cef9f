/*
 * Holds the filter state for a product version journal: a Product and an optional date range. The
 * Product is chosen through an entity entry that the constructor builds for that property. The two
 * dates are nullable and set separately, so either end of the range may be left empty.
 */
using System;
using Autofac;
using QS.DomainModel.UoW;
using QS.Navigation;
using QS.Project.Journal;
using QS.ViewModels.Control.EEVM;
using BRAVEBEX.Inside.Domain.Production;

namespace ClientManager.Journal.Filter.ViewModels.Production
{
	public class ProductVersionFilterViewModel : JournalFilterViewModelBase<ProductVersionFilterViewModel>
	{
		public EntityEntryViewModel<Product> ProductEntry;

		public ProductVersionFilterViewModel(
			JournalViewModelBase journalViewModel, 
			INavigationManager navigation,
			ILifetimeScope autofacScope,
			IUnitOfWorkFactory unitOfWorkFactory = null
		) : base(journalViewModel, unitOfWorkFactory) 
		{
			var builder = new CommonEEVMBuilderFactory<ProductVersionFilterViewModel>(journalViewModel, this, UoW, navigation, autofacScope);

			ProductEntry = builder.ForProperty(x => x.Product)
				.MakeByType()
				.Finish();
		}

		private Product product;
		public virtual Product Product {
			get => product;
			set => SetField(ref product, value);
		}

		/// <summary>
		/// Null means no lower bound is set.
		/// </summary>
		private DateTime? startDate;
		public virtual DateTime? StartDate {
			get => startDate;
			set => SetField(ref startDate, value);
		}

		private DateTime? endDate;
		public virtual DateTime? EndDate {
			get => endDate;
			set => SetField(ref endDate, value);
		}
	}
}
