/*
 * Holds one bug report as a persistent entity: the product, edition and version it came from, its
 * stack trace and description, the reporters' e-mails, a count, its status, comments and the
 * version recorded against it later. Each property keeps a private field and writes it through
 * SetField of PropertyChangedBase, so a new property should follow the same pattern. Messages
 * holds the report's message entities. Title builds a label from the id and the product fields.
 */
using QS.DomainModel.Entity;
using System;
using System.Collections.Generic;
using BRAVEBEX.Inside.Domain.Production;
using System.ComponentModel.DataAnnotations;

namespace BRAVEBEX.Inside.Domain.Bug
{
	[Appellative (Nominative = "отчет об ошибке", Gender = GrammaticalGender.Masculine, NominativePlural = "отчеты об ошибках")]
	public class BugReport : PropertyChangedBase, IDomainObject
	{
		/// <summary>
		/// Zero on a new instance until something assigns it, and Title then shows that zero as the
		/// report number.
		/// </summary>
		public virtual int Id { get; set; }

		DateTime created;

		[Display (Name = "Создана")]
		public virtual DateTime Created {
			get { return created; }
			set { SetField (ref created, value, () => Created); }
		}

		/// <summary>
		/// Created and LastUpdate are not nullable, so an unset one holds DateTime.MinValue, the
		/// default of DateTime.
		/// </summary>
		DateTime lastUpdate;

		[Display (Name = "Последнее сообщение")]
		public virtual DateTime LastUpdate {
			get { return lastUpdate; }
			set { SetField (ref lastUpdate, value, () => LastUpdate); }
		}

		Product product;

		[Display (Name = "Продукт")]
		public virtual Product Product {
			get { return product; }
			set { SetField (ref product, value, () => Product); }
		}

		string edition;

		[Display (Name = "Редакция")]
		public virtual string Edition {
			get { return edition; }
			set { SetField (ref edition, value, () => Edition); }
		}

		string versionString;

		[Display (Name = "Версия")]
		public virtual string VersionString {
			get { return versionString; }
			set { SetField (ref versionString, value, () => VersionString); }
		}

		string stackTrace;

		[Display (Name = "Stack trace")]
		public virtual string StackTrace {
			get { return stackTrace; }
			set { SetField (ref stackTrace, value, () => StackTrace); }
		}

		string description;

		[Display (Name = "Описание")]
		public virtual string Description {
			get { return description; }
			set { SetField (ref description, value, () => Description); }
		}

		string reportersEmails;

		[Display (Name = "E-mail-ы")]
		public virtual string ReportersEmails {
			get { return reportersEmails; }
			set { SetField (ref reportersEmails, value, () => ReportersEmails); }
		}

		/// <summary>
		/// Plain int starting at zero; this class never changes it by itself and sets no lower
		/// bound on it.
		/// </summary>
		int count;

		[Display (Name = "Количество")]
		public virtual int Count {
			get { return count; }
			set { SetField (ref count, value, () => Count); }
		}

		/// <summary>
		/// A new report starts as New, because New is the first BugStatus member and so the default
		/// value of this field.
		/// </summary>
		BugStatus status;

		[Display (Name = "Статус")]
		public virtual BugStatus Status {
			get { return status; }
			set { SetField (ref status, value, () => Status); }
		}

		string comments;

		[Display (Name = "Комментарий")]
		public virtual string Comments {
			get { return comments; }
			set { SetField (ref comments, value, () => Comments); }
		}

		string fixedInVersion;

		[Display (Name = "Исправлено в версии")]
		public virtual string FixedInVersion {
			get { return fixedInVersion; }
			set { SetField (ref fixedInVersion, value, () => FixedInVersion); }
		}

		/// <summary>
		/// Starts as an empty list, so a new report can take messages at once; the setter can still
		/// replace it with any list, null included.
		/// </summary>
		IList<BugReportMessage> messages = new List<BugReportMessage> ();

		[Display (Name = "Сообщения")]
		public virtual IList<BugReportMessage> Messages {
			get { return messages; }
			set { SetField (ref messages, value, () => Messages); }
		}

		/// <summary>
		/// Product?.Name yields null for a missing product, and interpolation writes null as empty
		/// text; for Id 7, product name X, edition Pro and version 2.5 the text ends in "№7 - X Pro
		/// v.2.5".
		/// </summary>
		public virtual string Title => $"Ошибка №{Id} - {Product?.Name} {Edition} v.{VersionString}";
	}
}
