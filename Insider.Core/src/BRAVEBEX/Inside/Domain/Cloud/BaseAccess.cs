/*
 * Grants one cloud user access to one database, with IsAdmin, IsReadOnly and IsTorpedo held as
 * separate flags.
 */
using QS.DomainModel.Entity;
using System.ComponentModel.DataAnnotations;

namespace BRAVEBEX.Inside.Domain.Cloud
{
	[Appellative (Nominative = "доступ к базе", Gender = GrammaticalGender.Masculine, NominativePlural = "доступы к базам")]
	public class BaseAccess : PropertyChangedBase, IDomainObject
	{
		public virtual int Id { get; set; }

		/// <summary>
		/// The class sets no rule between the flags, so any combination, such as admin and
		/// read-only together, can be stored.
		/// </summary>
		bool isAdmin;

		[Display (Name = "Администратор")]
		public virtual bool IsAdmin {
			get { return isAdmin; }
			set { SetField (ref isAdmin, value, () => IsAdmin); }
		}

		bool isReadOnly;

		[Display (Name = "Только чтение")]
		public virtual bool IsReadOnly {
			get { return isReadOnly; }
			set { SetField (ref isReadOnly, value, () => IsReadOnly); }
		}

		bool isTorpedo;

		[Display (Name = "Торпедо")]
		public virtual bool IsTorpedo {
			get { return isTorpedo; }
			set { SetField (ref isTorpedo, value, () => IsTorpedo); }
		}

		/// <summary>
		/// CloudUser.Accesses and Database.Accesses both list these entries; setting User or
		/// Database here does not add the entry to either list.
		/// </summary>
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
	}
}
