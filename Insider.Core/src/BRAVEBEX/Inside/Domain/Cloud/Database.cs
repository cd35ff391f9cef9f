/*
 * Describes one hosted database: three names, an optional guid, a set of feature switches with a
 * few related values, a comment, a logo id, the owning account, the server and product it belongs
 * to, and lists of user accesses and API tokens. Title and ServiceConnectionStringBuilder are
 * computed on each read from RealName and the linked SqlServer, so they follow any change to
 * either at once. Each stored property writes its field through SetField.
 */
using QS.DomainModel.Entity;
using System;
using QS.Extensions.Observable.Collections.List;
using BRAVEBEX.Inside.Domain.Production;
using MySqlConnector;
using System.ComponentModel.DataAnnotations;

namespace BRAVEBEX.Inside.Domain.Cloud
{
	[Appellative (Nominative = "база данных", Gender = GrammaticalGender.Feminine, NominativePlural = "базы данных")]
	public class Database : PropertyChangedBase, IDomainObject
	{
		public virtual int Id { get; set; }

		/// <summary>
		/// Three names are kept: BaseTitle and BaseName are only stored here, while RealName is the
		/// one that reaches Title and the connection string.
		/// </summary>
		string baseTitle;

		[Display (Name = "Отображаемое имя")]
		public virtual string BaseTitle {
			get { return baseTitle; }
			set { SetField (ref baseTitle, value, () => BaseTitle); }
		}

		string baseName;

		[Display (Name = "Имя для пользователя")]
		public virtual string BaseName {
			get { return baseName; }
			set { SetField (ref baseName, value, () => BaseName); }
		}

		string realName;

		[Display (Name = "Реальное имя")]
		public virtual string RealName {
			get { return realName; }
			set { SetField (ref realName, value, () => RealName); }
		}

		/// <summary>
		/// Nullable, so a database can have no guid recorded.
		/// </summary>
		Guid? baseGuid;

		[Display (Name = "Guid базы")]
		public virtual Guid? BaseGuid {
			get { return baseGuid; }
			set { SetField (ref baseGuid, value, () => BaseGuid); }
		}

		bool enableWearLk;

		[Display (Name = "Личный кабинет сотрудника")]
		public virtual bool EnableWearLk {
			get { return enableWearLk; }
			set { SetField (ref enableWearLk, value, () => EnableWearLk); }
		}

		/// <summary>
		/// Plain int, zero by default; nothing here ties it to EnableWearLk, so a count can stay
		/// set while the switch is off.
		/// </summary>
		int numberOfLkClient;

		[Display (Name = "Количество пользователей кабинета")]
		public virtual int NumberOfLkClient {
			get { return numberOfLkClient; }
			set { SetField (ref numberOfLkClient, value, () => NumberOfLkClient); }
		}

		bool enableClaimsLk;

		[Display (Name = "Обращения")]
		public virtual bool EnableClaimsLk {
			get { return enableClaimsLk; }
			set { SetField (ref enableClaimsLk, value, () => EnableClaimsLk); }
		}

		bool enablePostomats;

		[Display (Name = "Постоматы")]
		public virtual bool EnablePostomats {
			get { return enablePostomats; }
			set { SetField (ref enablePostomats, value, () => EnablePostomats); }
		}

		bool enableRatingLk;

		[Display (Name = "Отзывы")]
		public virtual bool EnableRatingLk {
			get { return enableRatingLk; }
			set { SetField (ref enableRatingLk, value, () => EnableRatingLk); }
		}

		bool enableWashingLk;

		[Display (Name = "Стирка")]
		public virtual bool EnableWashingLk {
			get { return enableWashingLk; }
			set { SetField (ref enableWashingLk, value, () => EnableWashingLk); }
		}

		bool enableSpeccoin;

		[Display (Name = "Спецкойны")]
		public virtual bool EnableSpeccoin {
			get { return enableSpeccoin; }
			set { SetField (ref enableSpeccoin, value, () => EnableSpeccoin); }
		}

		bool enableVisit;

		[Display (Name = "Запись на склад")]
		public virtual bool EnableVisit {
			get { return enableVisit; }
			set { SetField (ref enableVisit, value, () => EnableVisit); }
		}

		bool enableSizeEditing;

		[Display (Name = "Редактирование размеров")]
		public virtual bool EnableSizeEditing {
			get { return enableSizeEditing; }
			set { SetField (ref enableSizeEditing, value, () => EnableSizeEditing); }
		}

		bool enableStockAvailability;

		[Display (Name = "Показ остатков на складе")]
		public virtual bool EnableStockAvailability {
			get { return enableStockAvailability; }
			set { SetField (ref enableStockAvailability, value, () => EnableStockAvailability); }
		}

		/// <summary>
		/// Null means no warehouse is chosen; nothing here requires a value when
		/// EnableStockAvailability is true, so readers must handle null with the switch on.
		/// </summary>
		int? stockAvailabilityWarehouse;

		[Display (Name = "Склад остатков")]
		public virtual int? StockAvailabilityWarehouse {
			get { return stockAvailabilityWarehouse; }
			set { SetField (ref stockAvailabilityWarehouse, value, () => StockAvailabilityWarehouse); }
		}

		bool enablePostamatEmailNotification;

		[Display (Name = "Дублировать уведомления постоматов на Email")]
		public virtual bool EnablePostamatEmailNotification {
			get { return enablePostamatEmailNotification; }
			set { SetField (ref enablePostamatEmailNotification, value, () => EnablePostamatEmailNotification); }
		}

		bool personalDataEnable;

		[Display (Name = "Передача персональных данных")]
		public virtual bool PersonalDataEnable {
			get { return personalDataEnable; }
			set { SetField (ref personalDataEnable, value, () => PersonalDataEnable); }
		}

		bool catalog;

		[Display (Name = "Каталог продукции")]
		public virtual bool Catalog {
			get { return catalog; }
			set { SetField (ref catalog, value, () => Catalog); }
		}

		bool choiceNomenclatureLk;

		[Display (Name = "Выбор номенклатуры")]
		public virtual bool ChoiceNomenclatureLk {
			get { return choiceNomenclatureLk; }
			set { SetField (ref choiceNomenclatureLk, value, () => ChoiceNomenclatureLk); }
		}

		bool headFeaturesLk;

		[Display (Name = "Управление подчинёнными")]
		public virtual bool HeadFeaturesLk {
			get { return headFeaturesLk; }
			set { SetField (ref headFeaturesLk, value, () => HeadFeaturesLk); }
		}

		string comments;

		[Display (Name = "Комментарий")]
		public virtual string Comments {
			get { return comments; }
			set { SetField (ref comments, value, () => Comments); }
		}

		string logoId;

		[Display (Name = "Логотип")]
		public virtual string LogoId {
			get { return logoId; }
			set { SetField (ref logoId, value, () => LogoId); }
		}

		Account account;

		[Display (Name = "Учётная запись")]
		public virtual Account Account {
			get { return account; }
			set { SetField (ref account, value, () => Account); }
		}

		/// <summary>
		/// Title and ServiceConnectionStringBuilder read this server's fields on every call and
		/// reach them through ?., so a null Server does not throw there.
		/// </summary>
		SqlServer server;

		[Display (Name = "Сервер")]
		public virtual SqlServer Server {
			get { return server; }
			set { SetField (ref server, value, () => Server); }
		}

		Product product;

		[Display (Name = "Продукт")]
		public virtual Product Product {
			get { return product; }
			set { SetField (ref product, value, () => Product); }
		}

		/// <summary>
		/// Both lists start empty, and adding a BaseAccess or ApiToken here does not set that
		/// entry's Database; callers keep both sides in step.
		/// </summary>
		IObservableList<BaseAccess> accesses = new ObservableList<BaseAccess> ();

		[Display (Name = "Доступы пользователей")]
		public virtual IObservableList<BaseAccess> Accesses {
			get { return accesses; }
			set { SetField (ref accesses, value, () => Accesses); }
		}

		IObservableList<ApiToken> tokens = new ObservableList<ApiToken> ();

		[Display (Name = "Токены API")]
		public virtual IObservableList<ApiToken> Tokens {
			get { return tokens; }
			set { SetField (ref tokens, value, () => Tokens); }
		}

		/// <summary>
		/// String concatenation treats a null address as empty, so RealName db1 on a server with
		/// address srv gives "db1 на srv", and with no server the text ends after "на ".
		/// </summary>
		public virtual string Title => RealName + " на " + Server?.ServerAddress;

		/// <summary>
		/// The hosted database itself, reached with its server's service login.
		/// </summary>
		public virtual MySqlConnectionStringBuilder ServiceConnectionStringBuilder => new MySqlConnectionStringBuilder {
			Server = Server?.ServerAddress,
			UserID = Server?.ServiceUser,
			Password = Server?.ServicePassword,
			Database = RealName
		};
	}
}
