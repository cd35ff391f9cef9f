/*
 * Maps BugReport onto the bug_reports table with FluentNHibernate. Product is a many-to-one link
 * through product_id. Messages is a one-to-many keyed by bug_reports_id, the same column
 * BugReportMessageMap uses for RootReport.
 */
using FluentNHibernate.Mapping;
using BRAVEBEX.Inside.Domain.Bug;
using BRAVEBEX.Inside.Domain.Production;

namespace ClientManager.HMap
{
    public class BugReportMap : ClassMap<BugReport>
    {
        public BugReportMap()
        {
			Table("bug_reports");
			Id(x => x.Id).Column("id").GeneratedBy.Native();
			Map(x => x.Created).Column("created");
			Map(x => x.LastUpdate).Column("last_update");
			Map(x => x.Edition).Column("edition");
			Map(x => x.VersionString).Column("version");
			Map(x => x.StackTrace).Column("stack_trace");
			Map(x => x.Description).Column("description");
			Map(x => x.ReportersEmails).Column("email");
			Map(x => x.Count).Column("count");
			Map(x => x.Status).Column("status");
			Map(x => x.Comments).Column("comments");
			Map(x => x.FixedInVersion).Column("fixed_in_version");
			// Inverse means each message's RootReport writes bug_reports_id. Messages are saved
			// and deleted with their report, including any removed from the collection, and are
			// loaded on first access.
			HasMany(x => x.Messages).Cascade.AllDeleteOrphan().LazyLoad().Inverse().KeyColumn("bug_reports_id");
			References(x => x.Product).Column("product_id");
        }
    }
}
