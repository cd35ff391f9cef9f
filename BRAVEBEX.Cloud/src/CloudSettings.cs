using System;
using System.Net;
using System.Net.Http;

namespace BRAVEBEX.Cloud
{
	/// <summary>Where the clients find the company's cloud: the environment variable INSIDER_CLOUD_URL.</summary>
	public static class CloudSettings
	{
		public static string ServerUrl { get; } = Environment.GetEnvironmentVariable("INSIDER_CLOUD_URL");

		/// <summary>A client for the cloud's JSON API; the server speaks HTTP/2 without TLS, so every request goes as HTTP/2.</summary>
		public static HttpClient CreateHttpClient()
		{
			if(String.IsNullOrWhiteSpace(ServerUrl))
				throw new InvalidOperationException("Не задан адрес облака (переменная окружения INSIDER_CLOUD_URL).");
			return new HttpClient {
				BaseAddress = new Uri(ServerUrl),
				DefaultRequestVersion = HttpVersion.Version20,
				DefaultVersionPolicy = HttpVersionPolicy.RequestVersionExact
			};
		}
	}
}
