/*
 * Maps SqlServer onto the servers table: a server address, the service account's user name and
 * password, and a comment.
 */
using FluentNHibernate.Mapping;
using BRAVEBEX.Inside.Domain.Cloud;

namespace ClientManager.HibernateMapping
{
    public class ServerDatabaseMap: ClassMap<SqlServer>
    {
        public ServerDatabaseMap()
        {
            Table("servers");
			Id(x => x.Id).Column("id").GeneratedBy.Native();
			Map(x => x.ServerAddress).Column("server_address");
			Map(x => x.ServiceUser).Column("service_user");
			Map(x => x.ServicePassword).Column("service_password");
			Map(x => x.Comment).Column("comment");
        }
    }
}
