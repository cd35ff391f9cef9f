/*
 * Stores an API token string bound to one hosted database.
 */
using QS.DomainModel.Entity;
using System.ComponentModel.DataAnnotations;

namespace BRAVEBEX.Inside.Domain.Cloud
{
	[Appellative (Nominative = "токен API", Gender = GrammaticalGender.Masculine, NominativePlural = "токены API")]
	public class ApiToken : PropertyChangedBase, IDomainObject
	{
		public virtual int Id { get; set; }

		string token;

		[Display (Name = "Токен")]
		public virtual string Token {
			get { return token; }
			set { SetField (ref token, value, () => Token); }
		}

		/// <summary>
		/// Setting Database does not add the token to that database's Tokens list; the caller
		/// updates both sides.
		/// </summary>
		Database database;

		[Display (Name = "База")]
		public virtual Database Database {
			get { return database; }
			set { SetField (ref database, value, () => Database); }
		}
	}
}
