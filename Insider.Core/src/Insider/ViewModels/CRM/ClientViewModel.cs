/*
 * Dialog view model for editing a Client entity; it only passes the unit of work builder, unit of
 * work, navigation and optional validator on to the generic entity dialog base.
 */
using QS.DomainModel.UoW;
using BRAVEBEX.Inside.Domain.CRM;
using QS.Navigation;
using QS.Project.Domain;
using QS.Validation;
using QS.ViewModels.Dialog;

namespace Insider.ViewModels.CRM {
    public class ClientViewModel : EntityDialogViewModelBase<Client> {
		public ClientViewModel(IEntityUoWBuilder uowBuilder, IUnitOfWork unitOfWork, INavigationManager navigation, IValidator validator = null) : 
			base(uowBuilder, unitOfWork, navigation, validator) {
            
        }
    }
}
