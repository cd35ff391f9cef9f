/*
 * Records one released version of a product on an update channel: edition text, four numeric
 * version parts, release date, disabled flag, installer and news links, change notes, the database
 * update level and a comment. TextVersion turns the four parts into a short string through
 * VersionHelper, Title puts the product name in front of it, and FillProductVersionFrom copies one
 * version into another. Each stored property writes its field through SetField.
 */
using QS.DomainModel.Entity;
using System;
using QS.Utilities.Text;
using System.ComponentModel.DataAnnotations;

namespace BRAVEBEX.Inside.Domain.Production
{
	[Appellative (Nominative = "версия продукта", Gender = GrammaticalGender.Feminine, NominativePlural = "версии продукта")]
	public class ProductVersion : PropertyChangedBase, IDomainObject
	{
		public virtual int Id { get; set; }

		Product product;

		[Display (Name = "Продукт")]
		public virtual Product Product {
			get { return product; }
			set { SetField (ref product, value, () => Product); }
		}

		UpdateChannel channel;

		[Display (Name = "Канал")]
		public virtual UpdateChannel Channel {
			get { return channel; }
			set { SetField (ref channel, value, () => Channel); }
		}

		string modification;

		/// <summary>
		/// Limited to 25 characters only by the StringLength attribute for validators; the setter
		/// takes any length.
		/// </summary>
		[Display (Name = "Редакция")]
		[StringLength (25)]
		public virtual string Modification {
			get { return modification; }
			set { SetField (ref modification, value, () => Modification); }
		}

		/// <summary>
		/// Each part is a uint, so no part can be negative, and a new version has all four parts at
		/// zero.
		/// </summary>
		uint versionMajor;

		[Display (Name = "Major")]
		public virtual uint VersionMajor {
			get { return versionMajor; }
			set { SetField (ref versionMajor, value, () => VersionMajor); }
		}

		uint versionMinor;

		[Display (Name = "Minor")]
		public virtual uint VersionMinor {
			get { return versionMinor; }
			set { SetField (ref versionMinor, value, () => VersionMinor); }
		}

		uint versionBuild;

		[Display (Name = "Build")]
		public virtual uint VersionBuild {
			get { return versionBuild; }
			set { SetField (ref versionBuild, value, () => VersionBuild); }
		}

		uint versionRevision;

		[Display (Name = "Revision")]
		public virtual uint VersionRevision {
			get { return versionRevision; }
			set { SetField (ref versionRevision, value, () => VersionRevision); }
		}

		DateTime date;

		[Display (Name = "Дата выпуска")]
		public virtual DateTime Date {
			get { return date; }
			set { SetField (ref date, value, () => Date); }
		}

		bool disabled;

		[Display (Name = "Отключена")]
		public virtual bool Disabled {
			get { return disabled; }
			set { SetField (ref disabled, value, () => Disabled); }
		}

		string linkInstall;

		[Display (Name = "Ссылка на установщик")]
		public virtual string LinkInstall {
			get { return linkInstall; }
			set { SetField (ref linkInstall, value, () => LinkInstall); }
		}

		string linkNews;

		[Display (Name = "Ссылка на новости")]
		public virtual string LinkNews {
			get { return linkNews; }
			set { SetField (ref linkNews, value, () => LinkNews); }
		}

		string changes;

		[Display (Name = "Изменения")]
		public virtual string Changes {
			get { return changes; }
			set { SetField (ref changes, value, () => Changes); }
		}

		/// <summary>
		/// A new version starts with None, the first DbUpdateRequired member and so the default
		/// value of this field.
		/// </summary>
		DbUpdateRequired dbUpdateRequired;

		[Display (Name = "Обновление базы")]
		public virtual DbUpdateRequired DbUpdateRequired {
			get { return dbUpdateRequired; }
			set { SetField (ref dbUpdateRequired, value, () => DbUpdateRequired); }
		}

		string comment;

		[Display (Name = "Комментарий")]
		public virtual string Comment {
			get { return comment; }
			set { SetField (ref comment, value, () => Comment); }
		}

		/// <summary>
		/// Concatenation treats a null product name as empty, so a version with no product yields a
		/// leading space before the version text.
		/// </summary>
		public virtual string Title => Product?.Name + " " + TextVersion;

		/// <summary>
		/// A new version gives "0.0", which still parses as a Version.
		/// </summary>
		public virtual string TextVersion => VersionHelper.VersionToShortString (VersionMajor, VersionMinor, VersionBuild, VersionRevision);

		/// <summary>
		/// Copies every field except Id, so the copy gets its own identity when saved.
		/// </summary>
		public virtual void FillProductVersionFrom (ProductVersion source)
		{
			// Product is a class, so the copy points at the same Product object rather than a
			// duplicate; a null source throws here before any field changes. Each property added
			// to ProductVersion needs its own line in this method, or copies keep that property's
			// default.
			Product = source.Product;
			Channel = source.Channel;
			Modification = source.Modification;
			VersionMajor = source.VersionMajor;
			VersionMinor = source.VersionMinor;
			VersionBuild = source.VersionBuild;
			VersionRevision = source.VersionRevision;
			// Copied as is, so a copy carries the source's release date until someone changes it.
			Date = source.Date;
			Disabled = source.Disabled;
			LinkInstall = source.LinkInstall;
			LinkNews = source.LinkNews;
			Changes = source.Changes;
			DbUpdateRequired = source.DbUpdateRequired;
			Comment = source.Comment;
		}
	}
}
