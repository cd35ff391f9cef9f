/*
 * Posts error reports to the cloud synchronously, blocking the caller until the answer arrives.
 * One HttpClient is made on first use and kept until Dispose. A missing cloud address, a network
 * failure or a rejected status is logged and gives false instead of throwing.
 */
using System;
using System.Net.Http;
using System.Net.Http.Json;
using BRAVEBEX.Cloud;
using NLog;

namespace BRAVEBEX.ErrorReporting
{
	/// <summary>Sends error reports to the cloud (POST /api/error-reports).</summary>
	public class ErrorReportingService : IDisposable
	{
		private static readonly Logger logger = LogManager.GetCurrentClassLogger();
		private HttpClient client;

		/// <summary>True when the cloud accepted the report; a failure is logged and gives false.</summary>
		public bool SubmitErrorReport(SubmitErrorRequest request)
		{
			try {
				client ??= CloudSettings.CreateHttpClient();
				using(var response = client.PostAsJsonAsync("/api/error-reports", request).GetAwaiter().GetResult()) {
					if(!response.IsSuccessStatusCode) {
						logger.Error($"Отчёт об ошибке не принят: {(int)response.StatusCode} {response.Content.ReadAsStringAsync().GetAwaiter().GetResult()}");
						return false;
					}
					// A success status is not enough: the answer must have Accepted set to true,
					// and a null answer gives false.
					return response.Content.ReadFromJsonAsync<Answer>().GetAwaiter().GetResult()?.Accepted == true;
				}
			}
			catch(Exception ex) {
				logger.Error(ex, "Не удалось отправить отчёт об ошибке.");
				return false;
			}
		}

		public void Dispose() => client?.Dispose();

		private class Answer
		{
			public bool Accepted { get; set; }
		}
	}
}
