/*
 * Builds the rmd_graphic schema for RmdGraphicModel by registering each of the model's 23 column
 * names with its CLR type. The entries follow the same alphabetical order as the model's
 * properties.
 */
namespace ALVITIA.Models
{
	using ALVITIA.DatabaseSchema;
	using ALVITIA.Standard;

    public sealed class RmdGraphicTable : Table
    {
		public RmdGraphicTable()
		    : base(RmdGraphicModel.TABLE_NAME, typeof(RmdGraphicModel))
		{
			// Strings map as plain string here; the swap of null for string.Empty happens only in
			// the model's getters.
			AddMapping("rmd_graphic_bg_color", typeof(string));
			AddMapping("rmd_graphic_division_cluster_id", typeof(RowIdentifier));
			AddMapping("rmd_graphic_division_id", typeof(RowIdentifier));
			AddMapping("rmd_graphic_file_guid", typeof(string));
			AddMapping("rmd_graphic_group", typeof(string));
			AddMapping("rmd_graphic_group_sub", typeof(string));
			// Sizes map as double?, so a row can hold null, matching the nullable model properties
			// and their converter.
			AddMapping("rmd_graphic_height", typeof(double?));
			AddMapping("rmd_graphic_height_sight", typeof(double?));
			AddMapping("rmd_graphic_license_date_end", typeof(UnixTimestamp));
			AddMapping("rmd_graphic_name", typeof(string));
			AddMapping("rmd_graphic_name_short", typeof(string));
			AddMapping("rmd_graphic_name_suffix", typeof(string));
			AddMapping("rmd_graphic_opendata_filename", typeof(string));
			// Each name repeats a Column attribute in the model, so a renamed or added column
			// needs a matching line here.
			AddMapping("rmd_graphic_rmd_space_id", typeof(RowIdentifier));
			AddMapping("rmd_graphic_rmd_theme_id", typeof(RowIdentifier));
			AddMapping("rmd_graphic_source", typeof(string));
			AddMapping("rmd_graphic_status", typeof(string));
			AddMapping("rmd_graphic_tagging", typeof(string));
			AddMapping("rmd_graphic_type_material_id", typeof(RowIdentifier));
			AddMapping("rmd_graphic_type_postool_ids", typeof(string));
			AddMapping("rmd_graphic_type_rmd_space_id", typeof(RowIdentifier));
			AddMapping("rmd_graphic_width", typeof(double?));
			AddMapping("rmd_graphic_width_sight", typeof(double?));
		}
    }
}
