/*
 * Declares the rmd_space_group table schema: its name, the model type it produces, and the CLR
 * type of each of its seven columns.
 */
using System;
using ALVITIA.DatabaseSchema;
using ALVITIA.Standard;

namespace ALVITIA.Models {
	public sealed class RmdSpaceGroupTable : Table {
		/// <summary>
		/// The base receives the table name and RmdSpaceGroupModel; the model in turn names this
		/// class as its generic argument, linking the two both ways.
		/// </summary>
		public RmdSpaceGroupTable() : base("rmd_space_group", typeof(RmdSpaceGroupModel)) {
			// Column names here repeat the strings in the model's Column attributes, so a rename
			// has to be made in both files.
			this.AddMapping("rmd_space_group_division_cluster_id", typeof(RowIdentifier));
			this.AddMapping("rmd_space_group_division_id", typeof(RowIdentifier));
			this.AddMapping("rmd_space_group_location_name", typeof(String));
			this.AddMapping("rmd_space_group_name", typeof(String));
			this.AddMapping("rmd_space_group_shop_department_id", typeof(RowIdentifier));
			this.AddMapping("rmd_space_group_shop_id", typeof(RowIdentifier));
			this.AddMapping("rmd_space_group_user_id", typeof(RowIdentifier));
		}
	}
}
