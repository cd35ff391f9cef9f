/*
 * Controls automatic sending, the log row limit and which report fields are required.
 */
namespace BRAVEBEX.ErrorReporting
{
	public interface IErrorReportingSettings
	{
		bool SendAutomatically { get; }
		int? LogRowCount { get; }
		bool RequestEmail { get; }
		bool RequestDescription { get; }
	}
}
