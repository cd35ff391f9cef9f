/*
 * Supplies log text for reports; callers pass a row count or null.
 */
namespace BRAVEBEX.ErrorReporting
{
	public interface ILogService
	{
		string GetLog(int? rowCount = null);
	}
}
