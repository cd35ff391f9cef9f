/*
 * Holds one user of the cloud: name, post, phone, e-mail, comment, a stored password hash,
 * account-admin and multiple-IP flags, the owning account, an optional CRM client and the user's
 * database accesses. Each property writes its field through SetField, and Title returns the login.
 */
using QS.DomainModel.Entity;
using QS.Extensions.Observable.Collections.List;
using BRAVEBEX.Inside.Domain.CRM;
using System.ComponentModel.DataAnnotations;

namespace BRAVEBEX.Inside.Domain.Cloud
{
	[Appellative (Nominative = "пользователь облака", Gender = GrammaticalGender.Masculine, NominativePlural = "пользователи облака")]
	public class CloudUser : PropertyChangedBase, IDomainObject
	{
		public virtual int Id { get; set; }

		string login;

		[Display (Name = "Логин")]
		public virtual string Login {
			get { return login; }
			set { SetField (ref login, value, () => Login); }
		}

		string name;

		[Display (Name = "Имя")]
		public virtual string Name {
			get { return name; }
			set { SetField (ref name, value, () => Name); }
		}

		string post;

		[Display (Name = "Должность")]
		public virtual string Post {
			get { return post; }
			set { SetField (ref post, value, () => Post); }
		}

		string phone;

		[Display (Name = "Телефон")]
		public virtual string Phone {
			get { return phone; }
			set { SetField (ref phone, value, () => Phone); }
		}

		string email;

		[Display (Name = "E-mail")]
		public virtual string Email {
			get { return email; }
			set { SetField (ref email, value, () => Email); }
		}

		string comment;

		[Display (Name = "Комментарий")]
		public virtual string Comment {
			get { return comment; }
			set { SetField (ref comment, value, () => Comment); }
		}

		/// <summary>
		/// Holds only the stored text; no hashing or comparison takes place in this class, so
		/// callers produce and check the value themselves.
		/// </summary>
		string passwordHash;

		[Display (Name = "Хеш пароля")]
		public virtual string PasswordHash {
			get { return passwordHash; }
			set { SetField (ref passwordHash, value, () => PasswordHash); }
		}

		/// <summary>
		/// Separate from BaseAccess.IsAdmin, which is kept per database.
		/// </summary>
		bool isAccountAdmin;

		[Display (Name = "Администратор учётной записи")]
		public virtual bool IsAccountAdmin {
			get { return isAccountAdmin; }
			set { SetField (ref isAccountAdmin, value, () => IsAccountAdmin); }
		}

		bool multiIp;

		[Display (Name = "Вход с нескольких IP")]
		public virtual bool MultiIp {
			get { return multiIp; }
			set { SetField (ref multiIp, value, () => MultiIp); }
		}

		Account account;

		[Display (Name = "Учётная запись")]
		public virtual Account Account {
			get { return account; }
			set { SetField (ref account, value, () => Account); }
		}

		Client client;

		[Display (Name = "Клиент")]
		public virtual Client Client {
			get { return client; }
			set { SetField (ref client, value, () => Client); }
		}

		/// <summary>
		/// Created empty, so Accesses is not null for a new user; adding an entry here does not set
		/// its User, so callers set both sides.
		/// </summary>
		IObservableList<BaseAccess> accesses = new ObservableList<BaseAccess> ();

		[Display (Name = "Доступы к базам")]
		public virtual IObservableList<BaseAccess> Accesses {
			get { return accesses; }
			set { SetField (ref accesses, value, () => Accesses); }
		}

		/// <summary>
		/// Null while Login is unset.
		/// </summary>
		public virtual string Title => Login;
	}
}
