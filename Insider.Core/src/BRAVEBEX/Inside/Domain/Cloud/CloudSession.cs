/*
 * Logs one session of a cloud user on a database under an account, with its session id, start and
 * end times and a closed flag.
 */
using QS.DomainModel.Entity;
using System;
using System.ComponentModel.DataAnnotations;

namespace BRAVEBEX.Inside.Domain.Cloud
{
	[Appellative (Nominative = "сессия", Gender = GrammaticalGender.Feminine, NominativePlural = "сессии")]
	public class CloudSession : PropertyChangedBase, IDomainObject
	{
		public virtual int Id { get; set; }

		string sessionId;

		[Display (Name = "Идентификатор сессии")]
		public virtual string SessionId {
			get { return sessionId; }
			set { SetField (ref sessionId, value, () => SessionId); }
		}

		CloudUser user;

		[Display (Name = "Пользователь")]
		public virtual CloudUser User {
			get { return user; }
			set { SetField (ref user, value, () => User); }
		}

		Database database;

		[Display (Name = "База")]
		public virtual Database Database {
			get { return database; }
			set { SetField (ref database, value, () => Database); }
		}

		/// <summary>
		/// User, Database and Account are separate references; the class does not check that the
		/// user and the database belong to this account.
		/// </summary>
		Account account;

		[Display (Name = "Учётная запись")]
		public virtual Account Account {
			get { return account; }
			set { SetField (ref account, value, () => Account); }
		}

		/// <summary>
		/// IsClosed is kept apart from EndTime; nothing here sets one from the other.
		/// </summary>
		bool isClosed;

		[Display (Name = "Закрыта")]
		public virtual bool IsClosed {
			get { return isClosed; }
			set { SetField (ref isClosed, value, () => IsClosed); }
		}

		DateTime startTime;

		[Display (Name = "Начало")]
		public virtual DateTime StartTime {
			get { return startTime; }
			set { SetField (ref startTime, value, () => StartTime); }
		}

		/// <summary>
		/// Not nullable, so a session whose end was never set holds DateTime.MinValue, the default
		/// of DateTime.
		/// </summary>
		DateTime endTime;

		[Display (Name = "Окончание")]
		public virtual DateTime EndTime {
			get { return endTime; }
			set { SetField (ref endTime, value, () => EndTime); }
		}
	}
}
