/*
 * FluentNHibernate mapping of CloudSession onto cloud_sessions, with its user, database and
 * account kept as many-to-one references.
 */
using FluentNHibernate.Mapping;
using BRAVEBEX.Inside.Domain.Cloud;

namespace BRAVEBEX.Inside.HibernateMapping.Cloud
{
	public class CloudSessionMap : ClassMap<CloudSession>
	{
		public CloudSessionMap()
		{
			Table("cloud_sessions");

			Id(x => x.Id).Column("id").GeneratedBy.Native();

			Map(x => x.SessionId).Column("session_id");
			Map(x => x.IsClosed).Column("is_closed");
			Map(x => x.StartTime).Column("start_time");
			Map(x => x.EndTime).Column("end_time");

			References(x => x.User).Column("user_id");
			// The database link is stored in the base_id column.
			References(x => x.Database).Column("base_id");
			References(x => x.Account).Column("account_id");
		}
	}
}
