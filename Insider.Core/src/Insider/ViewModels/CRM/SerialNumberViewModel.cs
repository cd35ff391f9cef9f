/*
 * Edits a SerialNumber record and feeds two serial generators (V2 and V3) side by side: each
 * generator-facing property setter pushes its new value into both generators, except Employees and
 * PaidFeatures, which go to V3 only. CodeVersion picks which generator's Number and IsGood the
 * view sees. The stored Entity.Number is decoded by PrivateDecoder and OpenDecoder, and both are
 * refreshed whenever that number changes. Setting ChangingNumber to true seeds the generator
 * inputs from the decoded current number or from defaults, and ReplaceSerial writes the generated
 * number back into the entity. CopyFrom fills the inputs from another stored serial number's
 * decoded contents.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using Autofac;
using QS.Commands;
using QS.DomainModel.Entity;
using QS.DomainModel.UoW;
using BRAVEBEX.Inside.Domain.CRM;
using BRAVEBEX.Inside.Domain.Production;
using QS.Navigation;
using QS.Project.Domain;
using QS.Serial.Encoding;
using QS.Validation;
using QS.ViewModels.Control.EEVM;
using QS.ViewModels.Dialog;
using Insider.Journal.ViewModels.CRM;
using Insider.Journal.ViewModels.Production;
using Insider.Tools.Serial;
using Insider.ViewModels.Production;
using Workwear.Tools.Features;

namespace Insider.ViewModels.CRM {
	public class SerialNumberViewModel : EntityDialogViewModelBase<SerialNumber> {
		/// <summary>
		/// Handed to both entity entry builders below so their journals and dialogs resolve through
		/// it.
		/// </summary>
		public ILifetimeScope AutofacScope;
		private readonly SerialV2Generator serialV2Generator;
		private readonly SerialV3Generator serialV3Generator;
		public SerialNumberViewModel(IEntityUoWBuilder uowBuilder,
			IUnitOfWork unitOfWork,
			INavigationManager navigation,
			ILifetimeScope autofacScope,
			PrivateSNDecoder privateDecoder,
			SerialNumberEncoder openDecoder,
			SerialV2Generator serialV2Generator,
			SerialV3Generator serialV3Generator,
			IValidator validator = null)
			: base(uowBuilder, unitOfWork, navigation, validator) {
			AutofacScope = autofacScope ?? throw new ArgumentNullException(nameof(autofacScope));
			PrivateDecoder = privateDecoder ?? throw new ArgumentNullException(nameof(privateDecoder));
			OpenDecoder = openDecoder ?? throw new ArgumentNullException(nameof(openDecoder));
			this.serialV2Generator = serialV2Generator ?? throw new ArgumentNullException(nameof(serialV2Generator));
			this.serialV3Generator = serialV3Generator ?? throw new ArgumentNullException(nameof(serialV3Generator));

			// Enablement follows SensitiveReplaceSerial, i.e. the chosen generator's IsGood; it is
			// re-checked when that property is raised by SerialV2Generator_PropertyChanged or by a
			// CodeVersion change.
			var replaceSerialCommand = new DelegateCommand(ReplaceSerial, () => SensitiveReplaceSerial);
			replaceSerialCommand.CanExecuteChangedWith(this, x => x.SensitiveReplaceSerial);
			ReplaceSerialCommand = replaceSerialCommand;

			var entryBuilderClient = new CommonEEVMBuilderFactory<SerialNumber>(this, Entity, UoW, navigation) { AutofacScope = AutofacScope };
			ClientEntryViewModel = entryBuilderClient.ForProperty(x => x.Client)
				.UseViewModelJournalAndAutocompleter<ClientJournalViewModel>()
				.UseViewModelDialog<ClientViewModel>()
				.Finish();

			// Binds to this view model's own Product property rather than to the entity, so a pick
			// goes through the Product setter and reaches both generators.
			var entryBuilderProduct = new CommonEEVMBuilderFactory<SerialNumberViewModel>(this, this, UoW, navigation) { AutofacScope = AutofacScope };
			ProductEntryViewModel = entryBuilderProduct.ForProperty(x => x.Product)
				.UseViewModelJournalAndAutocompleter<ProductJournalViewModel>()
				.UseViewModelDialog<ProductViewModel>()
				.Finish();

			// Initial sync of the decoders; Entity_PropertyChanged keeps them in step with later
			// number changes.
			PrivateDecoder.Number = OpenDecoder.Number = Entity.Number;

			// Uses 0 when no client is chosen; the setter forwards the value to both generators.
			ClientId = (ushort)(Entity.Client?.Id ?? 0);
			Entity.PropertyChanged += Entity_PropertyChanged;
			this.serialV2Generator.PropertyChanged += SerialV2Generator_PropertyChanged;
			// Both generators share one handler, since either one changing Number affects the view
			// the same way.
			this.serialV3Generator.PropertyChanged += SerialV2Generator_PropertyChanged;

			// New records start with a preset product loaded by id; existing records leave Product
			// empty here.
			if(Entity.Id == 0) {
				Product = UoW.GetById<Product>(2);
			}
		}

		#region Свойства View

		public EntityEntryViewModel<Client> ClientEntryViewModel { get; }
		public EntityEntryViewModel<Product> ProductEntryViewModel { get; }

		public PrivateSNDecoder PrivateDecoder { get; }
		public SerialNumberEncoder OpenDecoder { get; }

		public ICommand ReplaceSerialCommand { get; }

		/// <summary>
		/// True for an empty number, or for one that decodes as valid with code version 2 or 3; a
		/// valid number of any other version gives false.
		/// </summary>
		public bool SensitiveCreateNumber => string.IsNullOrWhiteSpace(Entity.Number) || (PrivateDecoder.IsValid && (PrivateDecoder.CodeVersion == 2 || PrivateDecoder.CodeVersion == 3));

		public bool SensitiveReplaceSerial => IsGood;

		#endregion
		#region Действия View

		bool changingNumber;
		/// <summary>
		/// Setting true always runs FillGenerator, even if the flag was already true; setting false
		/// changes only the flag.
		/// </summary>
		public virtual bool ChangingNumber {
			get => changingNumber;
			set {
				SetField(ref changingNumber, value);
				if(value) {
					FillGenerator();
				}
			}
		}
		/// <summary>
		/// Selects the generator behind Number and IsGood: 2 means V2, and any other value means
		/// V3.
		/// </summary>
		int codeVersion = 3;

		[PropertyChangedAlso(nameof(VisibleEmployees))]
		[PropertyChangedAlso(nameof(VisiblePaidFeatures))]
		[PropertyChangedAlso(nameof(Number))]
		[PropertyChangedAlso(nameof(IsGood))]
		[PropertyChangedAlso(nameof(SensitiveReplaceSerial))]
		public int CodeVersion {
			get => codeVersion;
			set => SetField(ref codeVersion, value);
		}

		public IList<ProductEdition> Editions => Product?.Editions;

		public bool VisibleEmployees => CodeVersion == 3;

		public bool VisiblePaidFeatures => CodeVersion == 3;

		public bool IsNotify {
			// Notifications count as on exactly when Entity.NotifyByDays holds a value.
			get => Entity.NotifyByDays.HasValue;
			set {
				if(Entity.NotifyByDays.HasValue == value) {
					return;
				}
				// Turning on keeps an existing day count or defaults to 30; turning off clears the
				// count to null.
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

		private ushort clientId;
		public ushort ClientId {
			get => clientId;
			set {
				// Forwards to the generators only when the value actually changed.
				if(SetField(ref clientId, value)) {
					serialV2Generator.ClientId = value;
					serialV3Generator.ClientId = value;
				}
			}
		}

		Product product;
		/// <summary>
		/// Editions is derived from Product, so the view is told to reload it when the product
		/// changes.
		/// </summary>
		[PropertyChangedAlso(nameof(Editions))]
		public Product Product {
			get => product;
			set {
				if(SetField(ref product, value)) {
					serialV2Generator.Product = value;
					serialV3Generator.Product = value;
				}
			}
		}

		ProductEdition productEdition;
		public ProductEdition ProductEdition {
			get => productEdition;
			set {
				if(SetField(ref productEdition, value)) {
					serialV2Generator.ProductEdition = value;
					serialV3Generator.ProductEdition = value;
				}
			}
		}

		private byte instance;
		public byte Instance {
			get => instance;
			set {
				if(SetField(ref instance, value)) {
					serialV2Generator.Instance = value;
					serialV3Generator.Instance = value;
				}
			}
		}

		private ushort employees;
		public ushort Employees {
			get => employees;
			set {
				if(SetField(ref employees, value)) {
					// Only the V3 generator takes an employee count.
					serialV3Generator.Employees = value;
				}
			}
		}

		private ushort users;
		public ushort Users {
			get => users;
			set {
				if(SetField(ref users, value)) {
					serialV2Generator.Users = value;
					serialV3Generator.Users = value;
				}
			}
		}
		private DateTime createDateDate;
		public DateTime CreateDate {
			get => createDateDate;
			set {
				if(SetField(ref createDateDate, value)) {
					serialV2Generator.CreateDate = value;
					serialV3Generator.CreateDate = value;
				}
			}
		}

		DateTime? expiryDate;
		public DateTime? ExpiryDate {
			get => expiryDate;
			set {
				if(SetField(ref expiryDate, value)) {
					serialV2Generator.ExpiryDate = value;
					serialV3Generator.ExpiryDate = value;
				}
			}
		}

		IList<PaidFeatures> paidFeatures = new List<PaidFeatures>();
		public IList<PaidFeatures> PaidFeatures {
			get => paidFeatures;
			set {
				if(SetField(ref paidFeatures, value)) {
					// The selected flags are summed into one mask; for example flags 1 and 4 give
					// 5.
					serialV3Generator.PaidFeatures = (uint)value.Sum(x => (uint)x);
				}
			}
		}

		public string Number => CodeVersion == 2 ? serialV2Generator.Number : serialV3Generator.Number;

		public bool IsGood => CodeVersion == 2 ? serialV2Generator.IsGood : serialV3Generator.IsGood;

		/// <summary>
		/// Re-raises the dependent view properties whenever either generator reports a new Number.
		/// </summary>
		void SerialV2Generator_PropertyChanged(object sender, PropertyChangedEventArgs e) {
			if(e.PropertyName == nameof(serialV2Generator.Number)) {
				OnPropertyChanged(nameof(SensitiveReplaceSerial));
				OnPropertyChanged(nameof(IsGood));
				OnPropertyChanged(nameof(Number));
			}
		}

		void Entity_PropertyChanged(object sender, PropertyChangedEventArgs e) {
			// The decoders must receive the new number before SerialExpiryDate is read from
			// PrivateDecoder.
			if(e.PropertyName == nameof(Entity.Number)) {
				PrivateDecoder.Number = OpenDecoder.Number = Entity.Number;
				Entity.SerialExpiryDate = PrivateDecoder.ExpiryDate;
				OnPropertyChanged(nameof(SensitiveCreateNumber));
			}
			// A client change resets ClientId and recomputes the instance number for that client.
			if(e.PropertyName == nameof(Entity.Client)) {
				ClientId = (ushort)(Entity.Client?.Id ?? 0);
				Instance = GetInstanceForClient();
			}
		}

		/// <summary>
		/// With a valid decoded number, its register date, instance and users are reused; otherwise
		/// it uses today, a client-based instance and zero users. Product, edition and employees
		/// are left as they are.
		/// </summary>
		void FillGenerator() {
			ClientId = (ushort)(Entity.Client?.Id ?? 0);
			CreateDate = PrivateDecoder.IsValid ? PrivateDecoder.RegisterDate : DateTime.Today;
			Instance = PrivateDecoder.IsValid ? PrivateDecoder.Instance : GetInstanceForClient();
			Users = (ushort)(PrivateDecoder.IsValid ? PrivateDecoder.Users : 0);
		}

		/// <summary>
		/// Returns 0 without a client and 1 for a client with no serials. If this record is already
		/// in the client's list, its own instance is kept; otherwise the result is the highest
		/// instance plus one, so instances 1 and 3 give 4.
		/// </summary>
		private byte GetInstanceForClient() {
			if(Entity.Client == null) {
				return 0;
			}
			if(!Entity.Client.SerialNumbers.Any()) {
				return 1;
			}
			var oldItem = Entity.Client.SerialNumbers.FirstOrDefault(x => x.Id == Entity.Id);
			return (byte)(oldItem?.Instance ?? Entity.Client.SerialNumbers.Max(x => x.Instance) + 1);
		}

		public void ReplaceSerial() {
			// Changing Entity.Number fires Entity_PropertyChanged, which re-decodes the number and
			// updates SerialExpiryDate.
			Entity.Number = Number;
			Entity.Instance = Instance;
			// An existing ActiveUntil is kept; otherwise it becomes one year after CreateDate.
			if(!Entity.ActiveUntil.HasValue) {
				Entity.ActiveUntil = CreateDate.AddYears(1);
			}
		}

		public void CopyFrom(int normId) {
			var entityToCopyFrom = UoW.GetById<SerialNumber>(normId);
			// Runs FillGenerator from the current record first; the copied values assigned below
			// then override users and the other inputs they cover.
			ChangingNumber = true;
			// Assigning Client goes through Entity_PropertyChanged, which updates ClientId and
			// Instance.
			Entity.Client = entityToCopyFrom.Client;
			PrivateSNDecoder decoder = new PrivateSNDecoder() { Number = entityToCopyFrom.Number };
			Product = UoW.GetById<Product>((int)decoder.ProductId);
			// Picks the edition whose CodeNumber matches the decoded edition id; this is null when
			// there is no product or no match.
			ProductEdition = Product?.Editions.FirstOrDefault(e => e.CodeNumber == decoder.EditionId);
			Users = decoder.Users;
			Employees = decoder.Employees;
			// Selects every feature except None whose bit is set in the decoded flags.
			PaidFeatures = Enum.GetValues(typeof(Workwear.Tools.Features.PaidFeatures))
				.Cast<Workwear.Tools.Features.PaidFeatures>()
				.Where(f => f != Workwear.Tools.Features.PaidFeatures.None && ((decoder.PaidFeaturesFags & (uint)f) != 0))
				.ToList();
		}

		#endregion
	}
}
