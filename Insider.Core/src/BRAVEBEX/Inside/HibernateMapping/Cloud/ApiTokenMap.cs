/*
 * Maps ApiToken to the api_tokens table, storing the token value and referencing its database
 * through the base_id column.
 */
using FluentNHibernate.Mapping;
using BRAVEBEX.Inside.Domain.Cloud;

namespace BRAVEBEX.Inside.HibernateMapping.Cloud
{
	public class ApiTokenMap : ClassMap<ApiToken>
	{
		public ApiTokenMap()
		{
			Table("api_tokens");
			
			Id (x => x.Id).Column("id").GeneratedBy.Native();

			Map(x => x.Token).Column("token");

			References(x => x.Database).Column("base_id");

		}
	}
}
