using System.Collections.Generic;
using System.Linq;
using System.Net.Http.Json;
using System.Threading.Tasks;

namespace BRAVEBEX.Cloud.Email.DesktopClient
{
	/// <summary>Sends e-mail through the cloud.</summary>
	public class DesktopEmailSenderClient
	{
		/// <summary>Sends one message to several recipients.</summary>
		public async Task SendAsync(string senderName, IEnumerable<string> to, string subject, string text)
		{
			using(var http = CloudSettings.CreateHttpClient())
				await http.PostAsJsonAsync("api/email/send", new { senderName, to = to.ToArray(), subject, text }).CheckAsync();
		}
	}
}
