/*
 * Maps ProductVersion onto product_versions. The version number is stored as four separate columns
 * (major, minor, build, revision), alongside the channel, modification, release date, links,
 * change notes and a link to Product through product_id.
 */
using FluentNHibernate.Mapping;
using BRAVEBEX.Inside.Domain.Production;

namespace ClientManager.HibernateMapping
{
	public class ProductVersionMap : ClassMap<ProductVersion>
	{
		public ProductVersionMap()
		{
			Table("product_versions");
			Id(x => x.Id).Column("id").GeneratedBy.Native();
			Map(x => x.Channel).Column("channel");
			Map(x => x.Modification).Column("modification");
			Map(x => x.VersionMajor).Column("version_major");
			Map(x => x.VersionMinor).Column("version_minor");
			Map(x => x.VersionBuild).Column("version_build");
			Map(x => x.VersionRevision).Column("version_revision");
			Map(x => x.Date).Column("date");
			// The property is Disabled but its column is named disable, so queries written in SQL
			// must use the column name.
			Map(x => x.Disabled).Column("disable");
			Map(x => x.LinkInstall).Column("link_install");
			Map(x => x.LinkNews).Column("link_news");
			Map(x => x.Changes).Column("changes");
			Map(x => x.DbUpdateRequired).Column("db_update");
			Map(x => x.Comment).Column("comment");
			References(x => x.Product).Column("product_id");
		}
	}
}
