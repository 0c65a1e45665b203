/*
 * Declares the rmd_theme table schema: its name, RmdThemeModel as the model type, and a CLR type
 * for each of its twelve columns.
 */
using System;
using ALVITIA.DatabaseSchema;
using ALVITIA.Standard;

namespace ALVITIA.Models {
	public sealed class RmdThemeTable : Table {
		/// <summary>
		/// Each name repeats the string in a Column attribute of RmdThemeModel, so a rename has to
		/// be made in both files.
		/// </summary>
		public RmdThemeTable() : base("rmd_theme", typeof(RmdThemeModel)) {
			this.AddMapping("rmd_theme_division_cluster_id", typeof(RowIdentifier));
			this.AddMapping("rmd_theme_division_id", typeof(RowIdentifier));
			this.AddMapping("rmd_theme_file_guid", typeof(String));
			this.AddMapping("rmd_theme_group", typeof(String));
			this.AddMapping("rmd_theme_group_sub", typeof(String));
			// Mapped as UnixTimestamp, matching the type of the model property that carries the
			// JSON converter.
			this.AddMapping("rmd_theme_license_date_end", typeof(UnixTimestamp));
			this.AddMapping("rmd_theme_name", typeof(String));
			this.AddMapping("rmd_theme_name_short", typeof(String));
			this.AddMapping("rmd_theme_source", typeof(String));
			this.AddMapping("rmd_theme_source_ref", typeof(String));
			this.AddMapping("rmd_theme_tagging", typeof(String));
			this.AddMapping("rmd_theme_user_id", typeof(RowIdentifier));
		}
	}
}
