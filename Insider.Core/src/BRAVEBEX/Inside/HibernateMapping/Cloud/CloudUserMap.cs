/*
 * FluentNHibernate mapping of CloudUser onto cloud_users, including its login, contact fields,
 * password hash, flags and links to an account and a client. Its Accesses collection is loaded
 * lazily and cascades all-delete-orphan, so accesses added to it are saved with the user and one
 * removed from it is deleted.
 */
using FluentNHibernate.Mapping;
using BRAVEBEX.Inside.Domain.Cloud;

namespace BRAVEBEX.Inside.HibernateMapping.Cloud
{
	public class CloudUserMap : ClassMap<CloudUser>
	{
		public CloudUserMap()
		{
			Table("cloud_users");

			Id(x => x.Id).Column("id").GeneratedBy.Native();

			Map(x => x.Login).Column("login");
			Map(x => x.Name).Column("name");
			Map(x => x.Post).Column("post");
			Map(x => x.Phone).Column("phone");
			Map(x => x.Email).Column("email");
			Map(x => x.Comment).Column("comment");
			Map(x => x.PasswordHash).Column("password_hash");
			Map(x => x.IsAccountAdmin).Column("is_account_admin");
			Map(x => x.MultiIp).Column("multi_ip");

			References(x => x.Account).Column("account_id");
			References(x => x.Client).Column("client_id");

			// Accesses write user_id through BaseAccess.User, as in DatabaseMap.
			HasMany(x => x.Accesses).KeyColumn("user_id").Not.KeyNullable().Inverse().Cascade.AllDeleteOrphan().LazyLoad();
		}
	}
}
