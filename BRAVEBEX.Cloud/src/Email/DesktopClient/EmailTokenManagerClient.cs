/*
 * Calls the cloud's JSON API for a product's e-mail sender tokens: listing and creating go under
 * the product's path, while changing and deleting go under the token's id. Each call makes its own
 * HttpClient through CloudSettings, so a missing cloud address throws before any request.
 * CheckAsync turns a failed status into an HttpRequestException that carries the server's message.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;

namespace BRAVEBEX.Cloud.Email.DesktopClient
{
	/// <summary>Manages the e-mail sender tokens of a product in the cloud.</summary>
	public class EmailTokenManagerClient
	{
		public async Task<IList<BackendToken>> GetTokensAsync(int productId)
		{
			using(var http = CloudSettings.CreateHttpClient()) {
				var response = await http.GetAsync($"api/products/{productId}/email-tokens").CheckAsync();
				return await response.Content.ReadFromJsonAsync<List<BackendToken>>();
			}
		}

		public async Task<BackendToken> CreateTokenAsync(int productId, string senderName)
		{
			using(var http = CloudSettings.CreateHttpClient()) {
				var response = await http.PostAsJsonAsync($"api/products/{productId}/email-tokens", new { senderName }).CheckAsync();
				return await response.Content.ReadFromJsonAsync<BackendToken>();
			}
		}

		public async Task UpdateTokenAsync(int tokenId, string senderName)
		{
			using(var http = CloudSettings.CreateHttpClient())
				await http.PutAsJsonAsync($"api/email-tokens/{tokenId}", new { senderName }).CheckAsync();
		}

		public async Task DeleteTokenAsync(int tokenId)
		{
			using(var http = CloudSettings.CreateHttpClient())
				await http.DeleteAsync($"api/email-tokens/{tokenId}").CheckAsync();
		}
	}
}
