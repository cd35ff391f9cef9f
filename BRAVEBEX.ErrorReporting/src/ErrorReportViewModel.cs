/*
 * Backs an error report dialog. It collects one or more exceptions plus the user's email and
 * description, checks them against the settings, and builds and sends a SubmitErrorRequest. Each
 * setter raises PropertyChanged for every derived property that depends on it, so bound views
 * refresh CanSend and ValidationMessage. Sending goes through a delegate that defaults to a fresh
 * ErrorReportingService per call, and ReportSent turns true only after a successful send.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;
using QS.Project.DB;
using QS.Project.Versioning;

namespace BRAVEBEX.ErrorReporting
{
	public class ErrorReportViewModel : INotifyPropertyChanged
	{
		private readonly IApplicationInfo application;
		private readonly IDataBaseInfo database;
		private readonly IUserInfo user;
		private readonly IErrorReportingSettings settings;
		private readonly ILogService log;
		/// <summary>
		/// Given by the caller, or the static SendReport when null.
		/// </summary>
		private readonly Func<SubmitErrorRequest, bool> send;
		private string email;
		private bool reportSent;
		/// <summary>
		/// Kept in the order added; ExceptionText joins them all.
		/// </summary>
		private readonly List<Exception> exceptions = new List<Exception> ();
		private string description = string.Empty;

		public ErrorReportViewModel (Exception exception, IApplicationInfo application, IUserInfo user, IErrorReportingSettings settings, ILogService log, IDataBaseInfo database = null, Func<SubmitErrorRequest, bool> send = null) {
			this.application = application ?? throw new ArgumentNullException (nameof (application));
			this.settings = settings ?? throw new ArgumentNullException (nameof (settings));
			this.log = log ?? throw new ArgumentNullException (nameof (log));
			this.user = user;
			this.database = database;
			this.send = send ?? SendReport;
			// A null user gives an empty email rather than null.
			email = user?.Email ?? string.Empty;
			// AddException throws on null, so a null exception is rejected here.
			AddException (exception);
		}

		public event PropertyChangedEventHandler PropertyChanged;

		public string Email {
			get => email;
			set {
				// Null becomes empty so the email regex never receives null.
				email = value ?? string.Empty;
				Changed (nameof (Email));
				Changed (nameof (IsEmailValid));
				Changed (nameof (CanSend));
				Changed (nameof (ValidationMessage));
			}
		}

		public string Description {
			get => description;
			set {
				description = value ?? string.Empty;
				Changed (nameof (Description));
				Changed (nameof (CanSend));
				Changed (nameof (ValidationMessage));
			}
		}

		public bool IsEmailValid => emailPattern.IsMatch (Email);

		/// <summary>
		/// Each check applies only when the settings ask for it. With both flags off this is always
		/// true, even for an empty email.
		/// </summary>
		public bool CanSend => (!settings.RequestDescription || !string.IsNullOrWhiteSpace (Description)) && (!settings.RequestEmail || IsEmailValid);

		/// <summary>
		/// Returns an empty string in exactly the cases where CanSend is true.
		/// </summary>
		public string ValidationMessage {
			get {
				bool descriptionMissing = settings.RequestDescription && string.IsNullOrWhiteSpace (Description);
				bool emailInvalid = settings.RequestEmail && !IsEmailValid;
				if (descriptionMissing && emailInvalid)
					return "Заполните описание и укажите корректный email.";
				if (descriptionMissing)
					return "Заполните описание ошибки.";
				if (emailInvalid)
					return "Укажите корректный email для связи.";
				return String.Empty;
			}
		}

		/// <summary>
		/// With exceptions A and B, the text is A.ToString(), the separator line, then
		/// B.ToString().
		/// </summary>
		public string ExceptionText => string.Join ("\n Следующее исключение:\n", exceptions.Select (x => x.ToString ()));
		public string CopyText => $"Продукт: {application.ProductName}\nВерсия: {application.Version}\nРедакция: {application.Modification}\nОшибка: {ExceptionText}";
		public bool ReportSent => reportSent;
		public bool SendAutomatically => settings.SendAutomatically;

		public void AddException (Exception exception) {
			exceptions.Add (exception ?? throw new ArgumentNullException (nameof (exception)));
			Changed (nameof (ExceptionText));
			Changed (nameof (CopyText));
		}

		/// <summary>
		/// Does not consult CanSend. LogRowCount is passed only for Automatic reports and null
		/// otherwise, and a null log becomes an empty string.
		/// </summary>
		public bool Submit (ReportType type) {
			var request = new SubmitErrorRequest {
				App = new AppInfo {
					ProductCode = (uint)application.ProductCode,
					Modification = application.Modification ?? string.Empty,
					Version = application.Version?.ToString () ?? string.Empty
				},
				Db = new DatabaseInfo {
					Name = database?.Name ?? string.Empty
				},
				User = new UserInfo {
					Email = Email,
					Name = user?.Name ?? string.Empty
				},
				Report = new ErrorInfo {
					StackTrace = ExceptionText,
					UserDescription = Description,
					Log = log.GetLog (type == ReportType.Automatic ? settings.LogRowCount : null) ?? String.Empty
				},
				ReportType = type
			};

			// On failure, ReportSent stays unchanged and no notification is raised.
			if (!send (request))
				return false;

			reportSent = true;
			Changed (nameof (ReportSent));
			return true;
		}

		private static bool SendReport (SubmitErrorRequest request) {
			using (ErrorReportingService service = new ErrorReportingService ()) {
				return service.SubmitErrorReport (request);
			}
		}

		private void Changed (string name)
		{
			PropertyChanged?.Invoke (this, new PropertyChangedEventArgs (name));
		}

		private static readonly Regex emailPattern = new Regex (@"^[a-zA-Z0-9_.+-]+@[a-zA-Z0-9-]+\.[a-zA-Z0-9-.]+$");
	}
}
