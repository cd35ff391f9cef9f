/*
 * Records one serial number issued to a client, with an instance byte, an active-until date, an
 * expiry date, a recall flag, a notice lead time in days and a comment.
 */
using QS.DomainModel.Entity;
using System;
using System.ComponentModel.DataAnnotations;

namespace BRAVEBEX.Inside.Domain.CRM
{
	[Appellative (Nominative = "серийный номер", Gender = GrammaticalGender.Masculine, NominativePlural = "серийные номера")]
	public class SerialNumber : PropertyChangedBase, IDomainObject
	{
		public virtual int Id { get; set; }

		string number;

		[Display (Name = "Серийный номер")]
		[StringLength (100)]
		public virtual string Number {
			get { return number; }
			set { SetField (ref number, value, () => Number); }
		}

		Client client;

		[Display (Name = "Клиент")]
		public virtual Client Client {
			get { return client; }
			set { SetField (ref client, value, () => Client); }
		}

		/// <summary>
		/// Stored as a byte, so it holds only 0 to 255.
		/// </summary>
		byte instance;

		[Display (Name = "Экземпляр")]
		public virtual byte Instance {
			get { return instance; }
			set { SetField (ref instance, value, () => Instance); }
		}

		/// <summary>
		/// Both dates are nullable; null means no date is set, which code reading them must treat
		/// apart from any real date.
		/// </summary>
		DateTime? activeUntil;

		[Display (Name = "Активен до")]
		public virtual DateTime? ActiveUntil {
			get { return activeUntil; }
			set { SetField (ref activeUntil, value, () => ActiveUntil); }
		}

		DateTime? serialExpiryDate;

		[Display (Name = "Срок действия номера")]
		public virtual DateTime? SerialExpiryDate {
			get { return serialExpiryDate; }
			set { SetField (ref serialExpiryDate, value, () => SerialExpiryDate); }
		}

		bool recall;

		[Display (Name = "Отозван")]
		public virtual bool Recall {
			get { return recall; }
			set { SetField (ref recall, value, () => Recall); }
		}

		/// <summary>
		/// Nullable: null means no day count was given, while 0 is a real stored value.
		/// </summary>
		int? notifyByDays;

		[Display (Name = "Уведомлять за дней")]
		public virtual int? NotifyByDays {
			get { return notifyByDays; }
			set { SetField (ref notifyByDays, value, () => NotifyByDays); }
		}

		string comment;

		[Display (Name = "Комментарий")]
		public virtual string Comment {
			get { return comment; }
			set { SetField (ref comment, value, () => Comment); }
		}

		/// <summary>
		/// Null while Number is unset.
		/// </summary>
		public virtual string Title => Number;
	}
}
