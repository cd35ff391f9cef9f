/*
 * FluentNHibernate mapping of ProductEdition onto product_editions; its Product reference writes
 * product_id, the key that the inverse Editions collection in ProductMap reads.
 */
using FluentNHibernate.Mapping;
using BRAVEBEX.Inside.Domain.Production;

namespace BRAVEBEX.Inside.HibernateMapping.Production
{
	public class ProductEditionMap : ClassMap<ProductEdition>
	{
		public ProductEditionMap()
		{
			Table("product_editions");

			Id(x => x.Id).Column("id").GeneratedBy.Native();

			Map(x => x.Name).Column("name");
			Map(x => x.CodeNumber).Column("code_number");

			References(x => x.Product).Column("product_id");
		}
	}
}
