/*
 * Holds a server stream open for the session: Start opens a gRPC channel once and runs a
 * background loop that calls Alive, reads the stream until it ends or fails, waits ten seconds and
 * calls again. Dispose cancels the shared token, which ends both the stream read and the wait.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using BRAVEBEX.Cloud.Core;
using Grpc.Net.Client;

namespace BRAVEBEX.Cloud.Client
{
	/// <summary>Keeps the session alive: holds the Alive stream of the cloud open and reopens it after a drop.</summary>
	public class AliveCloudClient : IDisposable
	{
		private static readonly TimeSpan ReconnectDelay = TimeSpan.FromSeconds(10);
		private readonly ISessionInfoProvider sessionInfo;
		private readonly CancellationTokenSource cancellation = new CancellationTokenSource();
		private GrpcChannel channel;

		public AliveCloudClient(ISessionInfoProvider sessionInfo)
		{
			this.sessionInfo = sessionInfo;
		}

		/// <summary>Does nothing without a session id or a cloud address.</summary>
		public void Start()
		{
			// A second Start does nothing because the channel is already set.
			if(channel != null || String.IsNullOrEmpty(sessionInfo.SessionId) || String.IsNullOrEmpty(CloudSettings.ServerUrl))
				return;
			channel = GrpcChannel.ForAddress(CloudSettings.ServerUrl);
			Task.Run(KeepAliveAsync);
		}

		private async Task KeepAliveAsync()
		{
			var client = new SessionManagement.SessionManagementClient(channel);
			var token = cancellation.Token;
			while(!token.IsCancellationRequested) {
				try {
					using(var call = client.Alive(new AliveRequest { SessionId = sessionInfo.SessionId }, cancellationToken: token)) {
						// The responses carry nothing used here; reading them only keeps the call
						// open until the server ends it or the connection drops.
						while(await call.ResponseStream.MoveNext(token)) { }
					}
				}
				catch(Exception) when(!token.IsCancellationRequested) { }
				catch(Exception) {
					return;
				}
				try {
					await Task.Delay(ReconnectDelay, token);
				}
				catch(OperationCanceledException) {
					return;
				}
			}
		}

		public void Dispose()
		{
			cancellation.Cancel();
			channel?.Dispose();
		}
	}
}
