// Stand-in for the company cloud's session service: records the last Alive of each session in sessions.json.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BRAVEBEX.Cloud.Core;
using Grpc.Core;

namespace CloudServer
{
	public class Sessions : SessionManagement.SessionManagementBase
	{
		private readonly DataFolder data;

		public Sessions(DataFolder data)
		{
			this.data = data;
		}

		/// <summary>Holds the stream open while the client lives, noting the session every 10 seconds.</summary>
		public override async Task Alive(AliveRequest request, IServerStreamWriter<AliveResponse> responseStream, ServerCallContext context)
		{
			try {
				while(true) {
					data.Change<Dictionary<string, DateTime>, bool>("sessions.json", s => {
						s[request.SessionId] = DateTime.Now;
						return true;
					});
					await responseStream.WriteAsync(new AliveResponse());
					await Task.Delay(TimeSpan.FromSeconds(10), context.CancellationToken);
				}
			}
			catch(OperationCanceledException) { }
		}
	}
}
