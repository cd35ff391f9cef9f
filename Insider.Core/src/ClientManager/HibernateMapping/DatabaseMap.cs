/*
 * Maps Database onto the bases table. Its settings and feature switches become columns. Account,
 * Server and Product are many-to-one links through account_id, server_id and product_id. Accesses
 * and Tokens are child collections keyed by base_id, which NHibernate saves and deletes together
 * with the Database and loads on demand.
 */
using FluentNHibernate.Mapping;
using BRAVEBEX.Inside.Domain.Cloud;
using BRAVEBEX.Inside.Domain.Production;

namespace ClientManager.HibernateMapping
{
	public class DatabaseMap : ClassMap<Database>
	{
		public DatabaseMap()
		{
			Table("bases");
			Id(x => x.Id).Column("id").GeneratedBy.Native();
			Map(x => x.BaseTitle).Column("base_title");
			Map(x => x.BaseName).Column("base_name");
			Map(x => x.RealName).Column("real_name");
			Map(x => x.BaseGuid).Column("base_guid");
			Map(x => x.EnableWearLk).Column("wear_lk");
			Map(x => x.NumberOfLkClient).Column("number_of_lk_client");
			Map(x => x.EnableClaimsLk).Column("claims_lk");
			Map(x => x.EnablePostomats).Column("postomats");
			Map(x => x.EnableRatingLk).Column("ratings");
			Map(x => x.EnableWashingLk).Column("washing_lk");
			Map(x => x.EnableSpeccoin).Column("speccoin_lk");
			Map(x => x.EnableVisit).Column("appointment_lk");
			Map(x => x.EnableSizeEditing).Column("size_editing_lk");
			Map(x => x.EnableStockAvailability).Column("stock_availability_enable");
			// This is a plain column rather than a References mapping, so NHibernate reads only
			// the id value and never loads a warehouse entity through it.
			Map(x => x.StockAvailabilityWarehouse).Column("stock_availability_warehouse_id");
			Map(x => x.EnablePostamatEmailNotification).Column("postomat_email_notification");
			Map(x => x.PersonalDataEnable).Column("personal_data_enable");
			Map(x => x.Catalog).Column("catalog");
			Map(x => x.ChoiceNomenclatureLk).Column("choice_nomenclature_lk");
			Map(x => x.HeadFeaturesLk).Column("head_features_lk");
			Map(x => x.Comments).Column("comments");
			Map(x => x.LogoId).Column("logo_id");
			References(x => x.Account).Column("account_id");
			References(x => x.Server).Column("server_id");
			References(x => x.Product).Column("product_id");
			// Inverse leaves writing base_id to each child's own reference, and Not.KeyNullable
			// declares that key non-null. AllDeleteOrphan deletes any child removed from the
			// collection, and LazyLoad defers the query until first access.
			HasMany(x => x.Accesses).KeyColumn("base_id").Not.KeyNullable().Inverse().Cascade.AllDeleteOrphan().LazyLoad();
			// Tokens use the same key column name and the same cascade, ownership and loading
			// rules as Accesses.
			HasMany(x => x.Tokens).KeyColumn("base_id").Not.KeyNullable().Inverse().Cascade.AllDeleteOrphan().LazyLoad();
		}
	}
}
