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
			// The journal must also implement IDialogViewModel, or this cast throws
			// InvalidCastException. The builder uses the unit of work set up by the base
			// constructor.
			CommonEEVMBuilderFactory<ProductVersionFilterViewModel> builder = new CommonEEVMBuilderFactory<ProductVersionFilterViewModel>((IDialogViewModel)journalViewModel, this, UoW, navigation, autofacScope);

			// Choosing an entity in this entry writes it to Product, which raises change
			// notification through SetField.
			ProductEntry = builder.ForProperty(x => x.Product).MakeByType().Finish();
		}

		BRAVEBEX.Inside.Domain.Production.Product product;
		public virtual BRAVEBEX.Inside.Domain.Production.Product Product {
			get => product;
			set => SetField<BRAVEBEX.Inside.Domain.Production.Product>(ref product, value);
		}

		public EntityEntryViewModel<BRAVEBEX.Inside.Domain.Production.Product> ProductEntry { get; private set; }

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
