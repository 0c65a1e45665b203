/*
 * Declares the "list_type_postool" table schema and binds it to ListTypePostoolModel, registering
 * each column's name and CLR type with AddMapping. Each name and type here matches a
 * Column-attributed property on the model, which reads and writes that column through a hashed
 * property key, so adding or renaming a column means changing both files together.
 */
using ALVITIA.DatabaseSchema;
using ALVITIA.Standard;

namespace ALVITIA.Models
{
    /// <summary>
    ///     Table "list_type_postool".
    /// </summary>
    public sealed class ListTypePostoolTable : Table
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="ListTypePostoolTable" /> class.
        /// </summary>
        public ListTypePostoolTable() : base("list_type_postool", typeof(ListTypePostoolModel))
        {
            this.AddMapping("type_postool_bg_color", typeof(string));
            this.AddMapping("type_postool_dim1_d", typeof(double));
            this.AddMapping("type_postool_dim1_h", typeof(double));
            this.AddMapping("type_postool_dim1_w", typeof(double));
            // The third argument true appears only here and on type_postool_group, the two
            // properties the model marks [Indexed]; a newly indexed column needs both the
            // attribute and this flag.
            this.AddMapping("type_postool_division_id", typeof(RowIdentifier), true);
            this.AddMapping("type_postool_division_sub_id", typeof(RowIdentifier));
            this.AddMapping("type_postool_family", typeof(string));
            this.AddMapping("type_postool_family_cluster", typeof(string));
            this.AddMapping("type_postool_family_sub", typeof(string));
            this.AddMapping("type_postool_file_guid", typeof(string));
            this.AddMapping("type_postool_generation", typeof(string));
            this.AddMapping("type_postool_group", typeof(string), true);
            // The flag columns from here through type_postool_show_in_inquiry are stored as uint
            // rather than bool; the model serializes them with UnsignedIntConverter, and
            // IsSerialValid treats type_postool_has_serial as set only when it equals 1.
            this.AddMapping("type_postool_has_alarm_kumoh_1", typeof(uint));
            this.AddMapping("type_postool_has_alarm_kumoh_3", typeof(uint));
            this.AddMapping("type_postool_has_alarm_kumoh_5", typeof(uint));
            this.AddMapping("type_postool_has_alarm_kumoh_6", typeof(uint));
            this.AddMapping("type_postool_has_children", typeof(uint));
            this.AddMapping("type_postool_has_configuration_header", typeof(uint));
            this.AddMapping("type_postool_has_configuration_panel", typeof(uint));
            this.AddMapping("type_postool_has_configuration_signagepole", typeof(uint));
            this.AddMapping("type_postool_has_modules", typeof(uint));
            this.AddMapping("type_postool_has_serial", typeof(uint));
            this.AddMapping("type_postool_has_title", typeof(uint));
            this.AddMapping("type_postool_is_combi", typeof(uint));
            this.AddMapping("type_postool_is_module", typeof(uint));
            this.AddMapping("type_postool_is_sis", typeof(uint));
            this.AddMapping("type_postool_is_specialconstruction", typeof(uint));
            this.AddMapping("type_postool_show_in_inquiry", typeof(uint));
            this.AddMapping("type_postool_title", typeof(string));
            this.AddMapping("type_postool_type", typeof(string));
            // The model's GetListTypeValidator passes this identifier to GetRelated, and
            // IsSerialValid uses the validator it returns.
            this.AddMapping("type_postool_type_validator_id", typeof(RowIdentifier));
        }
    }
}
