/*
 * Edit dialog for SqlServer entities: it adds nothing, only passing its builder, unit of work,
 * navigation and optional validator to the base.
 */
using BRAVEBEX.Inside.Domain.Cloud;
using QS.Navigation;
using QS.Project.Domain;
using QS.Validation;
using QS.ViewModels.Dialog;
using QS.DomainModel.UoW;

namespace Insider.ViewModels.Cloud
{
	public class SqlServerViewModel : EntityDialogViewModelBase<SqlServer>
	{
		public SqlServerViewModel(IEntityUoWBuilder uowBuilder, IUnitOfWork unitOfWork, INavigationManager navigation, IValidator validator = null) : base(uowBuilder, unitOfWork, navigation, validator)
		{
		}

	}
}
