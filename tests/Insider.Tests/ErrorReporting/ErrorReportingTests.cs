/*
 * Tests the error reporting library with small local fakes. App supplies fixed product data,
 * Interactive records shown messages and answers false to questions, and Reporter records
 * exceptions instead of sending them. Reports that reach the cloud are read back from
 * error-reports.jsonl in TestSettings.CloudDataFolder, found by the GUID marker each test puts in
 * its message or log. The cases cover the log tail attached to an automatic report, the fields a
 * user must fill before sending, the desktop reporter, and a handling service that tells the user
 * about a known MySQL error while reporting an unknown one.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using BRAVEBEX.ErrorReporting;
using BRAVEBEX.ErrorReporting.Handlers;
using MySqlConnector;
using NLog;
using NLog.Config;
using NLog.Targets;
using QS.Dialog;
using QS.Project.Versioning;
using Xunit;

namespace Insider.Tests.ErrorReporting
{
	public class ErrorReportingTests
	{
		class App : IApplicationInfo
		{
			public string ProductName => "Insider";
			public string ProductTitle => "Insider";
			public int ProductCode => 7;
			public string Modification => "";
			public Version Version => new Version(1, 2, 3, 4);
		}

		class Interactive : IInteractiveService
		{
			public List<string> Messages = new List<string>();
			public bool Question(string message, string title = null) => false;
			public void ShowMessage(ImportanceLevel level, string message, string title = null) => Messages.Add(message);
		}

		class Reporter : IErrorReporter
		{
			public List<Exception> Sent = new List<Exception>();
			public bool SendReport(Exception exception, ReportType reportType = ReportType.Error) { Sent.Add(exception); return true; }
		}

		/// <summary>
		/// Single fails if the marker is on no line or on more than one, so each test needs a fresh
		/// marker.
		/// </summary>
		static JsonElement SentReport(string marker) {
			var line = File.ReadAllLines(Path.Combine(TestSettings.CloudDataFolder, "error-reports.jsonl")).Single(l => l.Contains(marker));
			return JsonDocument.Parse(line).RootElement;
		}

		[Fact]
		public void AutomaticReportReachesCloudWithLogCapped()
		{
			string marker = Guid.NewGuid().ToString("N");
			var config = new LoggingConfiguration();
			// The log goes to a per-run temp file holding only the message text, under a rule for
			// this class's logger name.
			config.AddRule(LogLevel.Trace, LogLevel.Fatal, new FileTarget { FileName = Path.Combine(Path.GetTempPath(), marker + ".log"), Layout = "${message}" }, nameof(ErrorReportingTests));
			LogManager.Configuration = config;
			var logger = LogManager.GetLogger(nameof(ErrorReportingTests));
			// Writes five lines, line1 to line5.
			for(int i = 1; i <= 5; i++)
				logger.Info($"{marker}-line{i}");

			// The last settings argument is 2 here, and the sent log holds only the last two
			// lines, line4 and line5, joined by a newline.
			var viewModel = new ErrorReportViewModel(new InvalidOperationException("boom " + marker), new App(), null, new ErrorReportingSettings(true, false, false, 2), new LogService());
			Assert.True(viewModel.Submit(ReportType.Automatic));

			var report = SentReport(marker);
			Assert.Equal($"{marker}-line4\n{marker}-line5", report.GetProperty("report").GetProperty("log").GetString());
			Assert.Equal((int)ReportType.Automatic, report.GetProperty("reportType").GetInt32());
		}

		[Fact]
		public void SendFollowsRequestedFields()
		{
			// With the second and third flags set, sending needs a description and a valid email.
			// The validation message narrows as each one is filled and is empty once both are.
			var viewModel = new ErrorReportViewModel(new Exception(), new App(), null, new ErrorReportingSettings(false, true, true, 10), new LogService());
			Assert.False(viewModel.CanSend);
			Assert.Equal("Заполните описание и укажите корректный email.", viewModel.ValidationMessage);
			viewModel.Description = "Нажал «Сохранить»";
			Assert.Equal("Укажите корректный email для связи.", viewModel.ValidationMessage);
			viewModel.Email = "user@example.com";
			Assert.True(viewModel.CanSend);
			Assert.Equal("", viewModel.ValidationMessage);

			// With all three flags off, nothing is required and the report can be sent at once.
			var free = new ErrorReportViewModel(new Exception(), new App(), null, new ErrorReportingSettings(false, false, false, 10), new LogService());
			Assert.True(free.CanSend);
		}

		[Fact]
		public void DesktopReporterSendsException()
		{
			string marker = Guid.NewGuid().ToString("N");
			// Sends straight to the cloud; the report is read back by the exception message.
			Assert.True(new DesktopErrorReporter(new App()).SendReport(new InvalidOperationException(marker)));
			Assert.Equal(marker, SentReport(marker).GetProperty("report").GetProperty("message").GetString());
		}

		[Fact]
		public void KnownErrorIsToldUnknownIsReported()
		{
			// The wrong password makes Open throw a real access-denied MySqlException, which is
			// wrapped below.
			var builder = new MySqlConnectionStringBuilder(TestSettings.ConnectionString) { Password = "wrong-password" };
			var accessDenied = Assert.Throws<MySqlException>(() => new MySqlConnection(builder.ConnectionString).Open());
			var interactive = new Interactive();
			var reporter = new Reporter();
			var opened = new List<ErrorReportViewModel>();
			var handlers = new IErrorHandler[] { new MySqlExceptionErrorNumberLogger(), new ConnectionIsLost(), new GrpcConnectionIsLost(),
				new MySqlExceptionAccessDenied(), new MySqlExceptionNoSpace(), new MySqlException1055OnlyFullGroupBy(),
				new MySqlException1366IncorrectStringValue(), new NHibernateFlushAfterException(), new NHibernateStaleObjectStateException() };
			// openReport collects report dialogs instead of showing them.
			var service = new ErrorHandlingService(handlers, interactive, reporter, new ErrorReportingSettings(true, false, true, 10),
				new App(), new LogService(), openReport: opened.Add);

			// The MySQL error is the inner exception of the InvalidOperationException and is still
			// recognized: one message is shown, nothing is sent and no dialog opens.
			service.Report(new InvalidOperationException("Не удалось загрузить", accessDenied));
			Assert.Contains("Доступ запрещён", Assert.Single(interactive.Messages));
			Assert.Empty(reporter.Sent);
			Assert.Empty(opened);

			var unknown = new ArgumentException("unknown");
			// No handler matches, so the exception is sent once and one report dialog opens with
			// its text, while no new message is shown.
			service.Report(unknown);
			Assert.Same(unknown, Assert.Single(reporter.Sent));
			Assert.Contains("unknown", Assert.Single(opened).ExceptionText);
			Assert.Single(interactive.Messages);
		}
	}
}
