/*
 * Domain entity for one recorded update request: when it came, for which product, the client's
 * edition text, serial number, version and IP, and the version given in answer. Each setter goes
 * through SetField so bound views hear of the change, and every member is virtual so that a
 * lazy-loading proxy can override it.
 */
using QS.DomainModel.Entity;
using System;
using System.ComponentModel.DataAnnotations;

namespace BRAVEBEX.Inside.Domain.Production
{
	[Appellative (Nominative = "запрос обновления", Gender = GrammaticalGender.Masculine, NominativePlural = "запросы обновлений")]
	public class UpdateRequest : PropertyChangedBase, IDomainObject
	{
		public virtual int Id { get; set; }

		DateTime time;

		[Display (Name = "Время")]
		public virtual DateTime Time {
			get { return time; }
			set { SetField (ref time, value, () => Time); }
		}

		Product product;

		/// <summary>
		/// Product is a reference to the Product entity, whereas Modification, Serial and both
		/// versions are kept as free text with no link to an edition or serial number record.
		/// </summary>
		[Display (Name = "Продукт")]
		public virtual Product Product {
			get { return product; }
			set { SetField (ref product, value, () => Product); }
		}

		string modification;

		[Display (Name = "Редакция")]
		public virtual string Modification {
			get { return modification; }
			set { SetField (ref modification, value, () => Modification); }
		}

		string serial;

		[Display (Name = "Серийный номер")]
		public virtual string Serial {
			get { return serial; }
			set { SetField (ref serial, value, () => Serial); }
		}

		string clientVersion;

		[Display (Name = "Версия клиента")]
		public virtual string ClientVersion {
			get { return clientVersion; }
			set { SetField (ref clientVersion, value, () => ClientVersion); }
		}

		string clientIp;

		[Display (Name = "IP клиента")]
		public virtual string ClientIp {
			get { return clientIp; }
			set { SetField (ref clientIp, value, () => ClientIp); }
		}

		string newVersion;

		[Display (Name = "Новая версия")]
		public virtual string NewVersion {
			get { return newVersion; }
			set { SetField (ref newVersion, value, () => NewVersion); }
		}
	}
}
