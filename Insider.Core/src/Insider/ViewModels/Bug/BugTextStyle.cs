namespace Insider.ViewModels.Bug
{
	/// <summary>
	/// Styles of BugTextSegment: the formatter's and the colorizer's. Plain is Normal, so plain
	/// text gets no span. Fatal…Trace are parsed from log level names and must keep these names.
	/// </summary>
	public enum BugTextStyle
	{
		Normal,
		Plain = Normal,
		Bold,
		RowHeader,
		Detail,
		Violated,
		Warning,
		Ok,
		ParsedValue,
		Match,
		Parameter,
		SessionName,
		Procedure,
		Exception,
		Fatal,
		Error,
		Warn,
		Info,
		Debug,
		Trace,
		Sender,
		DateTime,
		Machine,
		Process
	}
}
