/*
 * Declares the rmd_media schema: the table name, the model type it produces and one mapping per
 * column with its .NET type.
 */
using ALVITIA.DatabaseSchema;
using ALVITIA.Standard;

namespace ALVITIA.Models {
    public sealed class RmdMediaTable : Table {
        public RmdMediaTable() : base("rmd_media", typeof(RmdMediaModel)) {
            // The true flag is passed only for the six columns marked [Indexed] in the model.
            // Status, both times and user id use the two-argument form.
            AddMapping("postool_id", typeof(RowIdentifier), true);
            AddMapping("rmd_media_rmd_graphic_id", typeof(RowIdentifier), true);
            AddMapping("rmd_media_rmd_job_id", typeof(RowIdentifier), true);
            AddMapping("rmd_media_rmd_job_item_id", typeof(RowIdentifier), true);
            AddMapping("rmd_media_rmd_space_id", typeof(RowIdentifier), true);
            AddMapping("rmd_media_shop_id", typeof(RowIdentifier), true);
            AddMapping("rmd_media_status", typeof(string));
            AddMapping("rmd_media_time_delivery", typeof(UnixTimestamp));
            AddMapping("rmd_media_time_pickup", typeof(UnixTimestamp));
            AddMapping("rmd_media_user_id", typeof(RowIdentifier));
        }
    }
}
