/*
 * Declares the database layout the dunning feature needs: the constructor calls the inherited
 * Require methods of AbstractSchemaDeclaration to list two tables, their foreign keys, the tables
 * those keys point at, and typed columns. A dunning row belongs to a shop and carries dates, a
 * status and three e-mail addresses. Each dunning_item row points back to its dunning and also to
 * a product and a product type.
 */
using ALVITIA.DatabaseSchema;

namespace ALVITIA.Retail
{
	public class SchemaDeclaration_Dunning : AbstractSchemaDeclaration
	{
		public SchemaDeclaration_Dunning()
		{
			this.RequireTable( "dunning" );
			// Each foreign key is declared first and then tied to its target table by the
			// RequireRelation call that follows, which names the same column.
			this.RequireForeignKey( "dunning", "dunning_shop_id", RequireIndex.Yes );
			this.RequireRelation( "dunning", "dunning_shop_id", "shop" );
			this.RequireColumn( "dunning", "dunning_date", "UnixTimestamp", RequireIndex.Yes );
			this.RequireColumn( "dunning", "dunning_finished_date", "UnixTimestamp", RequireIndex.Yes );
			this.RequireColumn( "dunning", "dunning_external_email_time", "UnixTimestamp", RequireIndex.Yes );
			this.RequireColumn( "dunning", "dunning_status", "uint", RequireIndex.Yes );
			this.RequireColumn( "dunning", "dunning_email_1_address", "string!", RequireIndex.Yes );
			this.RequireColumn( "dunning", "dunning_email_2_address", "string!", RequireIndex.Yes );
			this.RequireColumn( "dunning", "dunning_email_3_address", "string!", RequireIndex.Yes );

			this.RequireTable( "dunning_item" );
			this.RequireForeignKey( "dunning_item", "dunning_item_dunning_id", RequireIndex.Yes );
			this.RequireRelation( "dunning_item", "dunning_item_dunning_id", "dunning" );
			this.RequireForeignKey( "dunning_item", "dunning_item_product_id", RequireIndex.Yes );
			this.RequireRelation( "dunning_item", "dunning_item_product_id", "product" );
			this.RequireForeignKey( "dunning_item", "dunning_item_type_product_id", RequireIndex.Yes );
			this.RequireRelation( "dunning_item", "dunning_item_type_product_id", "list_type_product" );
			this.RequireColumn( "dunning_item", "dunning_item_overdue_date", "UnixTimestamp", RequireIndex.Yes );
			this.RequireColumn( "dunning_item", "dunning_item_return_time", "UnixTimestamp", RequireIndex.Yes );
			this.RequireColumn( "dunning_item", "dunning_item_status", "uint", RequireIndex.Yes );
		}
	}
}
