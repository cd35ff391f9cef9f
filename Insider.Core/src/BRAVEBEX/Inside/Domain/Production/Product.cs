/*
 * Describes a product with its display and internal names, a notification target string, a pattern
 * for versions it no longer supports and its list of editions. Each property writes its field
 * through SetField, and Title returns the name.
 */
using QS.DomainModel.Entity;
using QS.Extensions.Observable.Collections.List;
using System.ComponentModel.DataAnnotations;

namespace BRAVEBEX.Inside.Domain.Production
{
	[Appellative (Nominative = "продукт", Gender = GrammaticalGender.Masculine, NominativePlural = "продукты")]
	public class Product : PropertyChangedBase, IDomainObject
	{
		public virtual int Id { get; set; }

		string name;

		/// <summary>
		/// Limited to 80 characters only through the StringLength attribute, which validators read;
		/// the setter accepts any length.
		/// </summary>
		[Display (Name = "Название")]
		[StringLength (80)]
		public virtual string Name {
			get { return name; }
			set { SetField (ref name, value, () => Name); }
		}

		string internalName;

		[Display (Name = "Внутреннее имя")]
		public virtual string InternalName {
			get { return internalName; }
			set { SetField (ref internalName, value, () => InternalName); }
		}

		string telegramForNotify;

		[Display (Name = "Telegram для уведомлений")]
		public virtual string TelegramForNotify {
			get { return telegramForNotify; }
			set { SetField (ref telegramForNotify, value, () => TelegramForNotify); }
		}

		/// <summary>
		/// Held as plain text; this class does not compile or test the pattern, so a malformed
		/// expression only shows up where some caller uses it.
		/// </summary>
		string notSupportVersionRegexp;

		[Display (Name = "Неподдерживаемые версии (регулярное выражение)")]
		public virtual string NotSupportVersionRegexp {
			get { return notSupportVersionRegexp; }
			set { SetField (ref notSupportVersionRegexp, value, () => NotSupportVersionRegexp); }
		}

		/// <summary>
		/// Starts empty; adding an edition here does not set ProductEdition.Product, so callers set
		/// both sides.
		/// </summary>
		IObservableList<ProductEdition> editions = new ObservableList<ProductEdition> ();

		[Display (Name = "Редакции")]
		public virtual IObservableList<ProductEdition> Editions {
			get { return editions; }
			set { SetField (ref editions, value, () => Editions); }
		}

		public virtual string Title => Name;
	}
}
