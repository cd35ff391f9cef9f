using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using BRAVEBEX.Cloud.Email.DesktopClient;
using Xunit;

namespace Insider.Tests.Cloud
{
	// "Продукты → e-mail sender tokens": the product's tokens are created, listed, renamed and deleted in the cloud.
	public class EmailTokenManagerClientTests
	{
		[Fact]
		public async Task TokensOfAProductRoundTrip()
		{
			var client = new EmailTokenManagerClient();
			int productId = Random.Shared.Next(1000000, int.MaxValue);

			var token = await client.CreateTokenAsync(productId, "Поддержка");
			Assert.False(string.IsNullOrEmpty(token.Token));
			await client.UpdateTokenAsync(token.Id, "Отдел продаж");
			var listed = Assert.Single(await client.GetTokensAsync(productId));
			Assert.Equal((token.Id, token.Token, "Отдел продаж"), (listed.Id, listed.Token, listed.SenderName));

			await client.DeleteTokenAsync(token.Id);
			Assert.Empty(await client.GetTokensAsync(productId));
			var error = await Assert.ThrowsAsync<HttpRequestException>(() => client.DeleteTokenAsync(token.Id));
			Assert.Contains(token.Id.ToString(), error.Message);
		}
	}
}
