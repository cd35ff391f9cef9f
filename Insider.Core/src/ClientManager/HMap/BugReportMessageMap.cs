/*
 * Maps BugReportMessage onto bug_reports_messages, with each row pointing to its parent report
 * through bug_reports_id.
 */
using FluentNHibernate.Mapping;
using BRAVEBEX.Inside.Domain.Bug;

namespace ClientManager.HMap
{
    public class BugReportMessageMap : ClassMap<BugReportMessage>
    {
        public BugReportMessageMap()
        {
			Table("bug_reports_messages");
			Id(x => x.Id).Column("id").GeneratedBy.Native();
            Map(x => x.Created).Column("created");
			Map(x => x.Email).Column("email");
			Map(x => x.UserName).Column("user_name");
			// The property name differs from its column, messages.
			Map(x => x.Description).Column("messages");
			Map(x => x.DataBase).Column("db_name");
			// The log_file column is read only when LogContent is first accessed, not with the
			// rest of the row.
			Map(x => x.LogContent).Column("log_file").LazyLoad();
			References(x => x.RootReport).Column("bug_reports_id");
        }
    }
}
