/*
 * Maps Telemetry to telemetry_statistics, storing product, OS, version, IP address, a counter and
 * a last-update value per row.
 */
using FluentNHibernate.Mapping;
using BRAVEBEX.Inside.Domain.Usage;

namespace BRAVEBEX.Inside.HibernateMapping.Usage
{
	public class TelemetryMap : ClassMap<Telemetry>
	{
		public TelemetryMap()
		{
			Table("telemetry_statistics");
			// Native generation leaves id creation to the database.
			Id(x => x.Id).Column("id").GeneratedBy.Native();
			Map(x => x.LastUpdate).Column("last_update");
			Map(x => x.Product).Column("product");
			Map(x => x.OS).Column("os");
			Map(x => x.Version).Column("version");
			Map(x => x.IpAddress).Column("ip_address");
			Map(x => x.Counter).Column("counter");
		}
	}
}
