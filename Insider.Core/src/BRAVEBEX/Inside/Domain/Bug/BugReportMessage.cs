/*
 * Domain entity for one message attached to a bug report. Every setter goes through SetField, so
 * each change raises property-change notification. RootReport links the message to its parent
 * BugReport, and the deletion rules use that link to delete messages together with their report.
 */
using QS.DomainModel.Entity;
using System;
using System.ComponentModel.DataAnnotations;

namespace BRAVEBEX.Inside.Domain.Bug
{
	[Appellative (Nominative = "отчет об ошибке", Gender = GrammaticalGender.Neuter, NominativePlural = "отчеты об ошибках")]
	public class BugReportMessage : PropertyChangedBase, IDomainObject
	{
		public virtual int Id { get; set; }

		DateTime created;

		[Display (Name = "Создана")]
		public virtual DateTime Created {
			get { return created; }
			set { SetField (ref created, value, () => Created); }
		}
		BugReport rootReport;

		[Display (Name = "Родительский отчет")]
		public virtual BugReport RootReport {
			get { return rootReport; }
			set { SetField (ref rootReport, value, () => RootReport); }
		}

		string userName;

		[Display (Name = "Имя пользователя")]
		public virtual string UserName {
			get { return userName; }
			set { SetField (ref userName, value, () => UserName); }
		}

		string email;

		[Display (Name = "E-mail")]
		public virtual string Email {
			get { return email; }
			set { SetField (ref email, value, () => Email); }
		}

		string description;

		[Display (Name = "Описание")]
		public virtual string Description {
			get { return description; }
			set { SetField (ref description, value, () => Description); }
		}

		string dataBase;

		[Display (Name = "База данных")]
		public virtual string DataBase {
			get { return dataBase; }
			// Passes the property name with nameof instead of an expression like the other
			// setters. Both forms name the same property.
			set { SetField (ref dataBase, value, nameof(DataBase)); }
		}

		string logContent;

		[Display (Name = "Содержимое лога")]
		public virtual string LogContent {
			get { return logContent; }
			set { SetField (ref logContent, value, () => LogContent); }
		}

		/// <summary>
		/// String concatenation treats null as empty. For example, UserName "ivan" and Email "a@b"
		/// give "Отчет об ошибке от ivan a@b", and a null UserName leaves two spaces between the
		/// words.
		/// </summary>
		public virtual string Title => "Отчет об ошибке от " + UserName + " " + Email;

		/// <summary>
		/// Nothing is set here, so Created stays DateTime.MinValue and the strings and RootReport
		/// stay null until assigned.
		/// </summary>
		public BugReportMessage ()
		{
		}
	}
}
