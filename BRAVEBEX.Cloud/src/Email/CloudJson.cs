using System;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading.Tasks;

namespace BRAVEBEX.Cloud.Email
{
	/// <summary>Checks an answer of the cloud's JSON API: a failed call throws with the server's message.</summary>
	internal static class CloudJson
	{
		private class ErrorAnswer
		{
			public string Message { get; set; }
		}

		public static async Task<HttpResponseMessage> CheckAsync(this Task<HttpResponseMessage> call)
		{
			var response = await call;
			if(response.IsSuccessStatusCode)
				return response;
			string message = null;
			try {
				message = (await response.Content.ReadFromJsonAsync<ErrorAnswer>())?.Message;
			}
			catch(JsonException) { }
			throw new HttpRequestException(message ?? $"Облако ответило кодом {(int)response.StatusCode}.", null, response.StatusCode);
		}
	}
}
