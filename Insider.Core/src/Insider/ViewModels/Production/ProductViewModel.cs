/*
 * Edits a Product and its list of editions, and builds an email token sub view model for the same
 * entity through an injected factory. Editions are added with the next free code number, and the
 * selected one can be removed.
 */
using System;
using System.Linq;
using QS.Commands;
using QS.DomainModel.UoW;
using BRAVEBEX.Inside.Domain.Production;
using QS.Navigation;
using QS.Project.Domain;
using QS.Validation;
using QS.ViewModels.Control.EEVM;
using QS.ViewModels.Dialog;

namespace Insider.ViewModels.Production {
    public class ProductViewModel : EntityDialogViewModelBase<Product> {
		public ProductViewModel(IEntityUoWBuilder uowBuilder,
								IUnitOfWork unitOfWork,
								INavigationManager navigation,
								Func<Product, ProductEmailTokensViewModel> emailTokensFactory,
								IValidator validator = null) : base(uowBuilder, unitOfWork, navigation, validator) {
			EmailTokensViewModel = emailTokensFactory(Entity);

			AddEditionCommand = new DelegateCommand(AddEdition);
			// Enabled only while an edition is selected, and re-checked when the selection
			// changes.
			DeleteEditionCommand = new DelegateCommand(() => DeleteEdition(SelectedEdition), () => SelectedEdition != null);
			DeleteEditionCommand.CanExecuteChangedWith(this, x => x.SelectedEdition);
		}

		public ProductEmailTokensViewModel EmailTokensViewModel { get; }

		#region Свойства View

		ProductEdition selectedEdition;
		public virtual ProductEdition SelectedEdition {
			get => selectedEdition;
			set { SetField(ref selectedEdition, value); }
		}

		#endregion

		#region Действия View

		public DelegateCommand AddEditionCommand { get; }
		public DelegateCommand DeleteEditionCommand { get; }

		public void AddEdition() {
			var edition = new ProductEdition {
				Product = Entity,
				CodeNumber = (byte)(Entity.Editions.Any() ? Entity.Editions.Max(x => x.CodeNumber) + 1 : 1),
			};
			Entity.Editions.Add(edition);
		}

		public void DeleteEdition(ProductEdition edition) {
			// Removes the edition from the product's collection only; SelectedEdition is left
			// unchanged.
			Entity.Editions.Remove(edition);
		}

		#endregion
	}
}
