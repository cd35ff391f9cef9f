using System;
using System.Collections.Generic;
using System.Linq;
using Avalonia.Threading;
using NLog;
using QS.Dialog;
using QS.Project.DB;
using QS.Project.Versioning;

namespace BRAVEBEX.ErrorReporting
{
	/// <summary>Knows one kind of error and what to tell the user about it.</summary>
	public interface IErrorHandler
	{
		/// <summary>The message for the user when the handler takes the exception; null lets the next handlers look.</summary>
		string Handle(Exception exception);
	}

	public interface IErrorHandlingService
	{
		void Report(Exception exception);
	}

	public class ErrorHandlingService : IErrorHandlingService
	{
		private static readonly Logger logger = LogManager.GetCurrentClassLogger();
		private readonly IErrorHandler[] handlers;
		private readonly IInteractiveService interactive;
		private readonly IErrorReporter reporter;
		private readonly IErrorReportingSettings settings;
		private readonly IApplicationInfo application;
		private readonly ILogService log;
		private readonly IUserInfo user;
		private readonly IDataBaseInfo database;
		private readonly Action<ErrorReportViewModel> openReport;

		/// <summary>Handlers run in the order given. openReport shows the report; by default the report window opens on the UI thread.</summary>
		public ErrorHandlingService(IEnumerable<IErrorHandler> handlers, IInteractiveService interactive, IErrorReporter reporter, IErrorReportingSettings settings,
			IApplicationInfo application, ILogService log, IUserInfo user = null, IDataBaseInfo database = null, Action<ErrorReportViewModel> openReport = null)
		{
			this.handlers = handlers.ToArray();
			this.interactive = interactive;
			this.reporter = reporter;
			this.settings = settings;
			this.application = application;
			this.log = log;
			this.user = user;
			this.database = database;
			this.openReport = openReport ?? OpenWindow;
		}

		/// <summary>A known error is told to the user in a message; any other is sent automatically (when set so) and shown in the report window.</summary>
		public void Report(Exception exception)
		{
			logger.Error(exception, "Ошибка в программе.");
			foreach(var handler in handlers) {
				string message = handler.Handle(exception);
				if(message != null) {
					interactive.ShowMessage(ImportanceLevel.Error, message);
					return;
				}
			}
			if(settings.SendAutomatically)
				reporter.SendReport(exception, ReportType.Automatic);
			openReport(new ErrorReportViewModel(exception, application, user, settings, log, database));
		}

		private static void OpenWindow(ErrorReportViewModel viewModel)
		{
			Dispatcher.UIThread.Post(() => new ErrorReportWindow { DataContext = viewModel }.Show());
		}
	}
}
