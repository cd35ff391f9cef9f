using FluentNHibernate.Mapping;
using BRAVEBEX.Inside.Domain.Production;

namespace BRAVEBEX.Inside.HibernateMapping.Production
{
	public class ProductMap : ClassMap<Product>
	{
		public ProductMap()
		{
			Table("products");

			Id(x => x.Id).Column("id").GeneratedBy.Native();

			Map(x => x.Name).Column("name");
			Map(x => x.InternalName).Column("internal_name");
			Map(x => x.TelegramForNotify).Column("telegram_for_notify");
			Map(x => x.NotSupportVersionRegexp).Column("not_support_version_regexp");

			// Editions added or removed in the product dialog are saved with the product.
			HasMany(x => x.Editions).KeyColumn("product_id").Not.KeyNullable().Inverse().Cascade.AllDeleteOrphan().LazyLoad();
		}
	}
}
