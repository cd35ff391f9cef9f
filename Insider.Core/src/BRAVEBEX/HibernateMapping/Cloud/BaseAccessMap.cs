/*
 * Maps BaseAccess to the base_access table, storing three flags and many-to-one links to a user
 * and a database.
 */
using FluentNHibernate.Mapping;
using BRAVEBEX.Inside.Domain.Cloud;

namespace BRAVEBEX.HibernateMapping.Cloud
{
	public class BaseAccessMap : ClassMap<BaseAccess>
	{
		public BaseAccessMap()
		{
			Table ("base_access");
			
			// Native generation leaves id creation to the database's own mechanism.
			Id (x => x.Id).Column("id").GeneratedBy.Native();

			Map(x => x.IsAdmin).Column("admin");
			Map(x => x.IsReadOnly).Column("read_only");
			Map(x => x.IsTorpedo).Column("torpedo");

			References(x => x.User).Column("user_id");
			References(x => x.Database).Column("base_id");
		}
	}
}
