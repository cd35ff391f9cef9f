/*
 * FluentNHibernate mapping of SerialNumber onto the serial_numbers table.
 */
using FluentNHibernate.Mapping;
using BRAVEBEX.Inside.Domain.CRM;

namespace BRAVEBEX.Inside.HibernateMapping.CRM
{
	public class SerialNumberMap : ClassMap<SerialNumber>
	{
		public SerialNumberMap()
		{
			Table("serial_numbers");

			Id(x => x.Id).Column("id").GeneratedBy.Native();

			Map(x => x.Number).Column("number");
			Map(x => x.Instance).Column("instance");
			Map(x => x.ActiveUntil).Column("active_until");
			Map(x => x.SerialExpiryDate).Column("serial_expiry_date");
			Map(x => x.Recall).Column("recall");
			Map(x => x.NotifyByDays).Column("notify_by_days");
			Map(x => x.Comment).Column("comment");

			// Only this reference writes client_id, because the collection in ClientMap is
			// inverse; a number is linked to a client only by setting its Client.
			References(x => x.Client).Column("client_id");
		}
	}
}
