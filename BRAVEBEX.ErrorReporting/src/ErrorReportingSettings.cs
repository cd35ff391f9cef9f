/*
 * Declares the reporter that sends an exception as a report, with Error as the default type, and a
 * settings object whose four values are fixed at construction.
 */
using System;

namespace BRAVEBEX.ErrorReporting
{
	public interface IErrorReporter
	{
		bool SendReport(Exception exception, ReportType reportType = ReportType.Error);
	}

	public class ErrorReportingSettings : IErrorReportingSettings
	{
		public ErrorReportingSettings(bool sendAutomatically, bool requestEmail, bool requestDescription, int? logRowCount)
		{
			SendAutomatically = sendAutomatically;
			RequestEmail = requestEmail;
			RequestDescription = requestDescription;
			LogRowCount = logRowCount;
		}

		public bool SendAutomatically { get; }
		public int? LogRowCount { get; }
		public bool RequestEmail { get; }
		public bool RequestDescription { get; }
	}
}
