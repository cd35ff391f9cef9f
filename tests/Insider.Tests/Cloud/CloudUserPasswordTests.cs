using BRAVEBEX.Cloud;
using Xunit;

namespace Insider.Tests.Cloud
{
	// "Пользователи сервиса → Установить пароль" stores Cryptography.ComputeHash of the typed password.
	public class CloudUserPasswordTests
	{
		[Fact]
		public void StoredHashAcceptsOnlyThePassword()
		{
			var stored = Cryptography.ComputeHash("s3cret");

			Assert.DoesNotContain("s3cret", stored);
			Assert.True(Cryptography.VerifyHash("s3cret", stored));
			Assert.False(Cryptography.VerifyHash("s3cre7", stored));
		}
	}
}
