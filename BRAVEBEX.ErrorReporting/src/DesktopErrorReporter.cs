/*
 * Sends one exception to the error reporting service in a single call, filling the request from
 * the application, database, user, log and settings sources given to the constructor. Only the
 * application source is required. A missing database or user source becomes empty strings in the
 * request.
 */
using System;
using QS.Project.DB;
using QS.Project.Versioning;

namespace BRAVEBEX.ErrorReporting
{

	public class DesktopErrorReporter : IErrorReporter
	{
		private readonly IApplicationInfo application;
		private readonly IDataBaseInfo databaseInfo;
		private readonly IUserInfo user;
		private readonly ILogService logService;
		private readonly IErrorReportingSettings settings;

		public DesktopErrorReporter (IApplicationInfo application, IDataBaseInfo databaseInfo = null, IUserInfo user = null, ILogService logService = null, IErrorReportingSettings settings = null) {
			this.application = application ?? throw new ArgumentNullException (nameof (application));
			this.databaseInfo = databaseInfo;
			this.user = user;
			this.logService = logService;
			this.settings = settings;
		}



		/// <summary>
		/// Opens a new ErrorReportingService for each call, disposes it on return, and passes on
		/// whatever SubmitErrorReport returns. The log row count comes from settings, and it is
		/// null when no settings were given. With no log service, Log is left null.
		/// </summary>
		public bool SendReport (Exception exception, ReportType reportType = ReportType.Error) {
			using (ErrorReportingService service = new ErrorReportingService ()) {
				return service.SubmitErrorReport (new SubmitErrorRequest {
					App = new AppInfo {
						ProductCode = (uint)application.ProductCode,
						Modification = application.Modification ?? String.Empty,
						Version = application.Version.ToString ()
					},
					Db = new DatabaseInfo {
						Name = databaseInfo?.Name ?? String.Empty
					},
					User = new UserInfo {
						Email = user?.Email ?? string.Empty,
						Name = user?.Name ?? string.Empty
					},
					Report = new ErrorInfo {
						StackTrace = exception.ToString (),
						Log = logService?.GetLog (settings?.LogRowCount),
						Message = exception.Message
					},
					ReportType = reportType
				});
			}
		}

	}
}
