// Stand-in for Workwear.Tools.Features.PaidFeatures: one flag per feature switch of Insider's Database, in DatabaseMap's order.
using System;
using System.ComponentModel.DataAnnotations;

namespace Workwear.Tools.Features
{
	[Flags]
	public enum PaidFeatures : uint
	{
		None = 0,
		[Display(Name = "Личный кабинет сотрудника")]
		WearLk = 1 << 0,
		[Display(Name = "Обращения")]
		ClaimsLk = 1 << 1,
		[Display(Name = "Постоматы")]
		Postomats = 1 << 2,
		[Display(Name = "Отзывы")]
		RatingLk = 1 << 3,
		[Display(Name = "Стирка")]
		WashingLk = 1 << 4,
		[Display(Name = "Спецкойны")]
		Speccoin = 1 << 5,
		[Display(Name = "Запись на склад")]
		Visit = 1 << 6,
		[Display(Name = "Редактирование размеров")]
		SizeEditing = 1 << 7,
		[Display(Name = "Показ остатков на складе")]
		StockAvailability = 1 << 8,
		[Display(Name = "Уведомления постоматов на Email")]
		PostamatEmailNotification = 1 << 9,
		[Display(Name = "Передача персональных данных")]
		PersonalData = 1 << 10,
		[Display(Name = "Каталог продукции")]
		Catalog = 1 << 11,
		[Display(Name = "Выбор номенклатуры")]
		ChoiceNomenclatureLk = 1 << 12,
		[Display(Name = "Управление подчинёнными")]
		HeadFeaturesLk = 1 << 13
	}
}
