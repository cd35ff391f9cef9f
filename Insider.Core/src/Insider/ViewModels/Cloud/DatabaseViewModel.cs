using System;
using System.ComponentModel;
using Autofac;
using Dapper;
using MySqlConnector;
using NLog;
using QS.Commands;
using QS.Dialog;
using QS.DomainModel.UoW;
using QS.Navigation;
using QS.Project.Domain;
using QS.Validation;
using QS.ViewModels.Control.EEVM;
using QS.ViewModels.Dialog;
using BRAVEBEX.Inside.Domain.Cloud;
using BRAVEBEX.Inside.Domain.Production;
using Insider.Repository.Cloud;
using Insider.Tools.Logo;

namespace Insider.ViewModels.Cloud
{
	/// <summary>
	/// Edit dialog for a hosted database. Its tabs (logo, access, tokens, parameters) are child view
	/// models that work on this dialog's entity; Save applies the parameters and the logo first.
	/// </summary>
	public class DatabaseViewModel : EntityDialogViewModelBase<Database>
	{
		/// <summary>
		/// The workwear product, the one preselected for new serial numbers too.
		/// </summary>
		const int WorkwearProductId = 2;

		static Logger logger = LogManager.GetCurrentClassLogger();
		private readonly IInteractiveService interactive;

		public DatabaseViewModel(IEntityUoWBuilder uowBuilder, IUnitOfWork unitOfWork, INavigationManager navigation,
		                         ILifetimeScope autofacScope, IInteractiveService interactive,
		                         LogoStorage logoStorage, ILogoFilePicker logoFilePicker,
		                         IValidator validator = null) : base(uowBuilder, unitOfWork, navigation, validator)
		{
			this.interactive = interactive ?? throw new ArgumentNullException(nameof(interactive));
			var builder = new CommonEEVMBuilderFactory<Database>(this, Entity, UoW, navigation) { AutofacScope = autofacScope };
			AccountEntryViewModel = builder.ForProperty(x => x.Account).MakeByType().Finish();
			ServerEntryViewModel = builder.ForProperty(x => x.Server).MakeByType().Finish();
			ProductEntryViewModel = builder.ForProperty(x => x.Product).MakeByType().Finish();

			DatabaseLogoViewModel = new DatabaseLogoViewModel(this, logoStorage, logoFilePicker, interactive);
			DatabaseAccessViewModel = new DatabaseAccessViewModel(this, navigation);
			DatabaseTokensViewModel = new DatabaseTokensViewModel(this);
			DatabaseParametersViewModel = new DatabaseParametersViewModel(this, interactive);

			GetGuidFromBaseCommand = new DelegateCommand(GetGuidFromBase);
			Entity.PropertyChanged += Entity_PropertyChanged;
		}

		public EntityEntryViewModel<Account> AccountEntryViewModel { get; }
		public EntityEntryViewModel<SqlServer> ServerEntryViewModel { get; }
		public EntityEntryViewModel<Product> ProductEntryViewModel { get; }

		public DatabaseLogoViewModel DatabaseLogoViewModel { get; }
		public DatabaseAccessViewModel DatabaseAccessViewModel { get; }
		public DatabaseTokensViewModel DatabaseTokensViewModel { get; }
		public DatabaseParametersViewModel DatabaseParametersViewModel { get; }

		public DelegateCommand GetGuidFromBaseCommand { get; }

		#region Чувствительность

		public bool VisibleWorkwearFeatures => Entity.Product?.Id == WorkwearProductId;
		public bool SensitiveWearLFunc => Entity.EnableWearLk;
		public bool SensitiveStockAvailability => Entity.EnableWearLk && Entity.EnableStockAvailability;
		public bool SensitivePostamatFunc => Entity.EnablePostomats;
		public bool SensitivePersonalDataFunc => Entity.EnableWearLk || Entity.EnablePostomats;

		void Entity_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			switch(e.PropertyName) {
				case nameof(Database.Product):
					OnPropertyChanged(nameof(VisibleWorkwearFeatures));
					break;
				case nameof(Database.EnableWearLk):
				case nameof(Database.EnableStockAvailability):
				case nameof(Database.EnablePostomats):
					OnPropertyChanged(nameof(SensitiveWearLFunc));
					OnPropertyChanged(nameof(SensitiveStockAvailability));
					OnPropertyChanged(nameof(SensitivePostamatFunc));
					OnPropertyChanged(nameof(SensitivePersonalDataFunc));
					break;
			}
		}

		#endregion

		/// <summary>
		/// Reads the GUID the hosted database keeps in its base_parameters row BaseGuid. A GUID
		/// already given to another database is refused.
		/// </summary>
		public void GetGuidFromBase()
		{
			string text;
			try {
				using(var connection = new MySqlConnection(Entity.ServiceConnectionStringBuilder.ConnectionString))
					text = connection.QuerySingleOrDefault<string>("SELECT str_value FROM base_parameters WHERE name = @name", new { name = "BaseGuid" });
			} catch(Exception ex) {
				logger.Error(ex, "Не удалось прочитать Guid базы.");
				interactive.ShowMessage(ImportanceLevel.Error, "Не удалось прочитать Guid базы: " + ex.Message);
				return;
			}
			if(!Guid.TryParse(text, out Guid guid)) {
				interactive.ShowMessage(ImportanceLevel.Warning, "В базе не записан Guid.");
				return;
			}
			var other = new DatabaseRepository(UoW).GetByGuid(guid);
			if(other != null && other.Id != Entity.Id) {
				interactive.ShowMessage(ImportanceLevel.Warning, $"Guid {guid} уже указан у базы {other.Title}.");
				return;
			}
			Entity.BaseGuid = guid;
		}

		/// <summary>
		/// The parameters are checked and written first, so a refused parameter list uploads no logo; the
		/// logo is uploaded before the base save so the new LogoId is stored with it; the
		/// replaced logo is deleted only after the save.
		/// </summary>
		public override bool Save()
		{
			try {
				DatabaseParametersViewModel.Apply();
				DatabaseLogoViewModel.Apply();
			} catch(Exception ex) {
				logger.Error(ex, "Не удалось сохранить логотип или параметры базы.");
				interactive.ShowMessage(ImportanceLevel.Error, ex.Message);
				return false;
			}
			if(!base.Save())
				return false;
			DatabaseLogoViewModel.CleanupObsolete();
			return true;
		}
	}
}
