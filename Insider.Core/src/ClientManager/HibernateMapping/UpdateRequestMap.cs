/*
 * Maps UpdateRequest onto update_statistics. Each row holds the time, edition, serial number,
 * client version and address, the new version and a product link.
 */
using FluentNHibernate.Mapping;
using BRAVEBEX.Inside.Domain.Cloud;
using BRAVEBEX.Inside.Domain.Production;

namespace ClientManager.HibernateMapping
{
	public class UpdateRequestMap : ClassMap<UpdateRequest>
	{
		public UpdateRequestMap()
		{
			Table("update_statistics");
			Id(x => x.Id).Column("id").GeneratedBy.Native();
			// Time is stored in the date column and Modification in edition.
			Map(x => x.Time).Column("date");
			Map(x => x.Modification).Column("edition");
			Map(x => x.Serial).Column("serial_number");
			Map(x => x.ClientVersion).Column("client_version");
			Map(x => x.ClientIp).Column("client_ip");
			Map(x => x.NewVersion).Column("new_version");
			References(x => x.Product).Column("product_id");
		}
	}
}
