/*
 * Describes a client record with a name, city, contact and notification e-mails, a comment and the
 * serial numbers issued to it, each property backed by a field written through SetField.
 */
using QS.DomainModel.Entity;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace BRAVEBEX.Inside.Domain.CRM
{
	[Appellative (Nominative = "клиент", Gender = GrammaticalGender.Masculine, NominativePlural = "клиенты")]
	public class Client : PropertyChangedBase, IDomainObject
	{
		public virtual int Id { get; set; }

		string name;

		/// <summary>
		/// StringLength marks 150 characters as the limit for validators that read the attribute;
		/// the setter itself accepts any length, and the same holds for the 45-character fields
		/// below.
		/// </summary>
		[Display (Name = "Название")]
		[StringLength (150)]
		public virtual string Name {
			get { return name; }
			set { SetField (ref name, value, () => Name); }
		}

		string city;

		[Display (Name = "Город")]
		[StringLength (45)]
		public virtual string City {
			get { return city; }
			set { SetField (ref city, value, () => City); }
		}

		string email;

		[Display (Name = "E-mail")]
		[StringLength (45)]
		public virtual string Email {
			get { return email; }
			set { SetField (ref email, value, () => Email); }
		}

		string emailNotification;

		[Display (Name = "E-mail для уведомлений")]
		[StringLength (45)]
		public virtual string EmailNotification {
			get { return emailNotification; }
			set { SetField (ref emailNotification, value, () => EmailNotification); }
		}

		string comment;

		[Display (Name = "Комментарий")]
		public virtual string Comment {
			get { return comment; }
			set { SetField (ref comment, value, () => Comment); }
		}

		/// <summary>
		/// This list and SerialNumber.Client are separate fields: adding a number here does not set
		/// its Client, and setting Client does not add it here, so callers update both sides.
		/// </summary>
		IList<SerialNumber> serialNumbers = new List<SerialNumber> ();

		[Display (Name = "Серийные номера")]
		public virtual IList<SerialNumber> SerialNumbers {
			get { return serialNumbers; }
			set { SetField (ref serialNumbers, value, () => SerialNumbers); }
		}

		public virtual string Title => Name;
	}
}
