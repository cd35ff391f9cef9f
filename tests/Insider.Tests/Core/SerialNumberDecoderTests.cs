/*
 * Builds serial numbers with the V2 and V3 generators and reads them back with PrivateSNDecoder,
 * comparing each decoded field with what was set. The helper supplies a product with Id 2 and an
 * edition with CodeNumber 3, which come back as ProductId and EditionId. A third case changes the
 * first character and expects the decoder to reject the number and leave its fields at zero.
 */
using System;
using BRAVEBEX.Inside.Domain.Production;
using Insider.Tools.Serial;
using Workwear.Tools.Features;
using Xunit;

namespace Insider.Tests.Core
{
	// "Серийные номера": the journal and the dialog read a number's fields back with PrivateSNDecoder.
	public class SerialNumberDecoderTests
	{
		static (Product, ProductEdition) Workwear()
		{
			// The entities are built in memory only; no database is used.
			var product = new Product { Id = 2 };
			var edition = new ProductEdition { Product = product, CodeNumber = 3 };
			product.Editions.Add(edition);
			return (product, edition);
		}

		[Fact]
		public void V3NumberReadsBackFieldByField()
		{
			var (product, edition) = Workwear();
			var generator = new SerialV3Generator {
				ClientId = 1234, Instance = 2, CreateDate = new DateTime(2024, 3, 15), ExpiryDate = new DateTime(2025, 3, 15),
				Users = 10, Employees = 500, PaidFeatures = (uint)(PaidFeatures.WearLk | PaidFeatures.Catalog),
				Product = product, ProductEdition = edition
			};

			var decoder = new PrivateSNDecoder { Number = generator.Number };

			Assert.True(decoder.IsValid);
			// In order: code version 3, client, instance, users, employees, product Id 2 and
			// edition code 3.
			Assert.Equal(new[] { 3, 1234, 2, 10, 500, 2, 3 }, new int[] { decoder.CodeVersion, decoder.ClientId, decoder.Instance, decoder.Users, decoder.Employees, decoder.ProductId, decoder.EditionId });
			Assert.Equal(new DateTime(2024, 3, 15), decoder.RegisterDate);
			Assert.Equal(new DateTime(2025, 3, 15), decoder.ExpiryDate);
			Assert.Equal((uint)(PaidFeatures.WearLk | PaidFeatures.Catalog), decoder.PaidFeaturesFags);
		}

		[Fact]
		public void V2NumberWithoutExpiryReadsBack()
		{
			var (product, edition) = Workwear();
			var generator = new SerialV2Generator {
				ClientId = 77, Instance = 1, CreateDate = new DateTime(2020, 1, 10), Users = 5, Product = product, ProductEdition = edition
			};

			var decoder = new PrivateSNDecoder { Number = generator.Number };

			Assert.True(decoder.IsValid);
			// Employees was not set, so it reads back as 0; likewise no expiry date gives a null
			// ExpiryDate, and no features gives 0.
			Assert.Equal(new[] { 2, 77, 1, 5, 0, 2, 3 }, new int[] { decoder.CodeVersion, decoder.ClientId, decoder.Instance, decoder.Users, decoder.Employees, decoder.ProductId, decoder.EditionId });
			Assert.Equal(new DateTime(2020, 1, 10), decoder.RegisterDate);
			Assert.Null(decoder.ExpiryDate);
			Assert.Equal(0u, decoder.PaidFeaturesFags);
		}

		[Fact]
		public void CorruptedNumberIsInvalid()
		{
			var (product, edition) = Workwear();
			// Only ClientId and Users are set; every other field keeps its default.
			var number = new SerialV3Generator { ClientId = 5, Users = 3, Product = product, ProductEdition = edition }.Number;
			// One character changed: the checksum no longer matches.
			var corrupted = (number[0] == '2' ? "3" : "2") + number.Substring(1);

			var decoder = new PrivateSNDecoder { Number = corrupted };

			Assert.False(decoder.IsValid);
			// The invalid number leaves ProductId and Users at 0.
			Assert.Equal(new[] { 0, 0 }, new int[] { decoder.ProductId, decoder.Users });
		}
	}
}
