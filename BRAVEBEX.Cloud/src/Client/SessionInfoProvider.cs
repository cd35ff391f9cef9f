/*
 * Gives a session id that is fixed when the provider is constructed.
 */
namespace BRAVEBEX.Cloud.Client
{
	public interface ISessionInfoProvider
	{
		string SessionId { get; }
	}

	public class SessionInfoProvider : ISessionInfoProvider
	{
		public SessionInfoProvider(string sessionId)
		{
			SessionId = sessionId;
		}

		public string SessionId { get; }
	}
}
