/*
 * Edits a cloud Account. It offers a client picker bound to Entity.Client, plus a notification
 * toggle and day count that both live in the nullable Entity.NotifyByDays, where null means
 * notifications are off.
 */
using Autofac;
using QS.DomainModel.UoW;
using BRAVEBEX.Inside.Domain.CRM;
using BRAVEBEX.Inside.Domain.Cloud;
using QS.Navigation;
using QS.Project.Domain;
using QS.Validation;
using QS.ViewModels.Control.EEVM;
using QS.ViewModels.Dialog;
using System;

namespace Insider.ViewModels.Cloud {
    public class AccountViewModel : EntityDialogViewModelBase<Account> {
		private readonly ILifetimeScope autofacScope;

		public AccountViewModel(IEntityUoWBuilder uowBuilder, IUnitOfWork unitOfWork, INavigationManager navigation, ILifetimeScope autofacScope, IValidator validator = null) : 
			base(uowBuilder, unitOfWork, navigation, validator) {
			this.autofacScope = autofacScope ?? throw new ArgumentNullException(nameof(autofacScope));
			var entryBuilder = new CommonEEVMBuilderFactory<Account>(this, Entity, UoW, navigation) { AutofacScope = autofacScope };
			// The picker writes straight to Entity.Client, because the builder is given the entity
			// as its target.
			ClientEntryViewModel = entryBuilder.ForProperty(x => x.Client).MakeByType().Finish();
		}

		#region Свойства View

		public EntityEntryViewModel<Client> ClientEntryViewModel { get; }

		#endregion

		#region Действия View

		public bool IsNotify {
			get => Entity.NotifyByDays.HasValue;
			set {
				if(Entity.NotifyByDays.HasValue == value) {
					return;
				}
				// Turning on keeps an existing day count or defaults to 30; turning off clears it
				// to null.
				Entity.NotifyByDays = value ? (Entity.NotifyByDays ?? 30) : (int?)null;
				OnPropertyChanged(nameof(IsNotify));
				OnPropertyChanged(nameof(NotifyByDays));
			}
		}

		public int NotifyByDays {
			// Reads 0 while notifications are off, and writes are ignored in that state.
			get => Entity.NotifyByDays ?? 0;
			set {
				if(!IsNotify) {
					return;
				}
				if((Entity.NotifyByDays ?? 0) == value) {
					return;
				}
				Entity.NotifyByDays = value;
				OnPropertyChanged(nameof(NotifyByDays));
			}
		}

		#endregion
	}
}
