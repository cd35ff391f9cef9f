/*
 * Maps Account onto the accounts table. Client is a many-to-one link through client_id, and the
 * payment date, notice period and usage limits are plain columns.
 */
using FluentNHibernate.Mapping;
using BRAVEBEX.Inside.Domain.Cloud;
using BRAVEBEX.Inside.Domain.CRM;

namespace ClientManager.HibernateMapping
{
    public class AccountMap : ClassMap<Account>
    {
        public AccountMap()
        {
			Table("accounts");
			Id(x => x.Id).Column("id").GeneratedBy.Native();
			Map(x => x.Login).Column("login");
			Map(x => x.Customer).Column("customer");
			Map(x => x.Email).Column("email");
			Map(x => x.PaidUntil).Column("paid_until");
			Map(x => x.NotifyByDays).Column("notify_by_days");
			// Limit properties put the word limit last in their columns, for example LimitBases to
			// bases_limit.
			Map(x => x.LimitBases).Column("bases_limit");
			Map(x => x.LimitUsers).Column("users_limit");
			Map(x => x.LimitSpace).Column("space_limit");
			Map(x => x.Deactivated).Column("deactivated");
			References(x => x.Client).Column("client_id");
        }
    }
}  
