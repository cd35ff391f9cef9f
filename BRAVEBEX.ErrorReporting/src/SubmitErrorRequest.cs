namespace BRAVEBEX.ErrorReporting
{
	/// <summary>What a report is: sent by the program on its own (Automatic) or by the user from the report window (Error).</summary>
	public enum ReportType { Error, Automatic }

	/// <summary>An error report as sent to the cloud.</summary>
	public class SubmitErrorRequest
	{
		public AppInfo App { get; set; }
		public DatabaseInfo Db { get; set; }
		public UserInfo User { get; set; }
		public ErrorInfo Report { get; set; }
		public ReportType ReportType { get; set; }
	}

	public class AppInfo
	{
		public uint ProductCode { get; set; }
		public string Modification { get; set; }
		public string Version { get; set; }
	}

	public class DatabaseInfo
	{
		public string Name { get; set; }
	}

	public class UserInfo
	{
		public string Email { get; set; }
		public string Name { get; set; }
	}

	public class ErrorInfo
	{
		public string Message { get; set; }
		public string StackTrace { get; set; }
		public string UserDescription { get; set; }
		public string Log { get; set; }
	}
}
