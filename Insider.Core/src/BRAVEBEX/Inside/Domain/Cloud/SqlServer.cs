/*
 * Stores a database server address with a service user, that user's password and a comment;
 * Database copies the first three into the builder it returns from ServiceConnectionStringBuilder.
 */
using QS.DomainModel.Entity;
using System.ComponentModel.DataAnnotations;

namespace BRAVEBEX.Inside.Domain.Cloud
{
	[Appellative (Nominative = "сервер баз данных", Gender = GrammaticalGender.Masculine, NominativePlural = "серверы баз данных")]
	public class SqlServer : PropertyChangedBase, IDomainObject
	{
		public virtual int Id { get; set; }

		string serverAddress;

		[Display (Name = "Адрес сервера")]
		public virtual string ServerAddress {
			get { return serverAddress; }
			set { SetField (ref serverAddress, value, () => ServerAddress); }
		}

		string serviceUser;

		[Display (Name = "Сервисный пользователь")]
		public virtual string ServiceUser {
			get { return serviceUser; }
			set { SetField (ref serviceUser, value, () => ServiceUser); }
		}

		/// <summary>
		/// Kept exactly as assigned and copied as is into the builder's Password by Database;
		/// nothing in this class transforms it.
		/// </summary>
		string servicePassword;

		[Display (Name = "Пароль сервисного пользователя")]
		public virtual string ServicePassword {
			get { return servicePassword; }
			set { SetField (ref servicePassword, value, () => ServicePassword); }
		}

		string comment;

		[Display (Name = "Комментарий")]
		public virtual string Comment {
			get { return comment; }
			set { SetField (ref comment, value, () => Comment); }
		}

		/// <summary>
		/// Null while ServerAddress is unset, and Database.Title then ends right after its
		/// separator.
		/// </summary>
		public virtual string Title => ServerAddress;
	}
}
