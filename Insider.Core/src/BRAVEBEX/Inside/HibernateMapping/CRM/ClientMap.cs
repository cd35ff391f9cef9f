/*
 * FluentNHibernate mapping of Client onto the clients table with a natively generated id; its
 * SerialNumbers collection is loaded lazily by client_id and, being inverse, writes nothing to
 * serial_numbers itself.
 */
using FluentNHibernate.Mapping;
using BRAVEBEX.Inside.Domain.CRM;

namespace BRAVEBEX.Inside.HibernateMapping.CRM
{
	public class ClientMap : ClassMap<Client>
	{
		public ClientMap()
		{
			Table("clients");

			Id(x => x.Id).Column("id").GeneratedBy.Native();

			Map(x => x.Name).Column("name");
			Map(x => x.City).Column("city");
			Map(x => x.Email).Column("email");
			Map(x => x.EmailNotification).Column("email_notification");
			Map(x => x.Comment).Column("comment");

			// Read only here: serial numbers are saved through their own dialog.
			HasMany(x => x.SerialNumbers).KeyColumn("client_id").Inverse().LazyLoad();
		}
	}
}
