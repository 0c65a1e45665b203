/*
 * Declares the list_type_material table schema, bound to ListTypeMaterialModel, with one mapping
 * for each column property of that model.
 */
using ALVITIA.DatabaseSchema;
using ALVITIA.Standard;

namespace ALVITIA.Models
{
    public sealed class ListTypeMaterialTable : Table
    {
        /// <summary>
        /// The column names and types here must match the Column attributes in
        /// ListTypeMaterialModel.
        /// </summary>
        public ListTypeMaterialTable() : base("list_type_material", typeof(ListTypeMaterialModel))
        {
            AddMapping("type_material_bg_color", typeof(string));
            AddMapping("type_material_category", typeof(string));
            AddMapping("type_material_category_sub", typeof(string));
            // The third argument set to true marks the division cluster id, division id and title
            // columns, the ones the model marks as Indexed.
            AddMapping("type_material_division_cluster_id", typeof(RowIdentifier), true);
            AddMapping("type_material_division_id", typeof(RowIdentifier), true);
            AddMapping("type_material_ean", typeof(string));
            AddMapping("type_material_file_guid", typeof(string));
            AddMapping("type_material_title", typeof(string), true);
            AddMapping("type_material_title_sub", typeof(string));
            AddMapping("type_material_type_validator_id", typeof(RowIdentifier));
            AddMapping("type_material_user_id", typeof(RowIdentifier));
        }
    }
}
