/*
 * Represents a cloud account: its login and customer name, contact e-mail, a paid-until date with
 * a notice lead time in days, limits on bases, users and space, a deactivation flag and an
 * optional link to a CRM client. Each property writes its field through SetField, and Title
 * returns the login.
 */
using QS.DomainModel.Entity;
using System;
using BRAVEBEX.Inside.Domain.CRM;
using System.ComponentModel.DataAnnotations;

namespace BRAVEBEX.Inside.Domain.Cloud
{
	[Appellative (Nominative = "учётная запись", Gender = GrammaticalGender.Feminine, NominativePlural = "учётные записи")]
	public class Account : PropertyChangedBase, IDomainObject
	{
		public virtual int Id { get; set; }

		string login;

		[Display (Name = "Логин")]
		public virtual string Login {
			get { return login; }
			set { SetField (ref login, value, () => Login); }
		}

		string customer;

		[Display (Name = "Название")]
		public virtual string Customer {
			get { return customer; }
			set { SetField (ref customer, value, () => Customer); }
		}

		string email;

		[Display (Name = "E-mail")]
		public virtual string Email {
			get { return email; }
			set { SetField (ref email, value, () => Email); }
		}

		/// <summary>
		/// Null means no paid-until date is recorded; nothing here compares it with the current
		/// date or sets Deactivated from it.
		/// </summary>
		DateTime? paidUntil;

		[Display (Name = "Оплачено до")]
		public virtual DateTime? PaidUntil {
			get { return paidUntil; }
			set { SetField (ref paidUntil, value, () => PaidUntil); }
		}

		int? notifyByDays;

		[Display (Name = "Уведомлять за дней")]
		public virtual int? NotifyByDays {
			get { return notifyByDays; }
			set { SetField (ref notifyByDays, value, () => NotifyByDays); }
		}

		/// <summary>
		/// The three limits are plain ints that default to zero on a new account; this class does
		/// not check them against the databases or users that exist.
		/// </summary>
		int limitBases;

		[Display (Name = "Лимит баз")]
		public virtual int LimitBases {
			get { return limitBases; }
			set { SetField (ref limitBases, value, () => LimitBases); }
		}

		int limitUsers;

		[Display (Name = "Лимит пользователей")]
		public virtual int LimitUsers {
			get { return limitUsers; }
			set { SetField (ref limitUsers, value, () => LimitUsers); }
		}

		int limitSpace;

		[Display (Name = "Лимит места, МБ")]
		public virtual int LimitSpace {
			get { return limitSpace; }
			set { SetField (ref limitSpace, value, () => LimitSpace); }
		}

		bool deactivated;

		[Display (Name = "Отключена")]
		public virtual bool Deactivated {
			get { return deactivated; }
			set { SetField (ref deactivated, value, () => Deactivated); }
		}

		/// <summary>
		/// May stay null; CloudUser keeps its own Client reference as well, and nothing here keeps
		/// the two equal.
		/// </summary>
		Client client;

		[Display (Name = "Клиент")]
		public virtual Client Client {
			get { return client; }
			set { SetField (ref client, value, () => Client); }
		}

		public virtual string Title => Login;
	}
}
