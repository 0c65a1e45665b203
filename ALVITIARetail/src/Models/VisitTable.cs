/*
 * Registers the visit table with VisitModel as its model type, and declares each column with its
 * CLR type.
 */
using ALVITIA.DatabaseSchema;
using ALVITIA.Standard;

namespace ALVITIA.Models
{
    public sealed class VisitTable : Table
    {
        public VisitTable() : base("visit", typeof(VisitModel))
        {
            // VisitActionModel.OnSavingAsync writes these two underscore-prefixed columns: the
            // status of a DONE action, and an edit time refreshed only when unset or more than an
            // hour old.
            AddMapping("_visit_status_done", typeof(string));
            AddMapping("_visit_time_edit", typeof(UnixTimestamp));
            AddMapping("visit_checkin_time", typeof(UnixTimestamp));
            AddMapping("visit_checkout_time", typeof(UnixTimestamp));
            // Columns passed true are the cluster, division, division_sub, plan date, shop and
            // tour guid columns.
            AddMapping("visit_division_cluster_id", typeof(RowIdentifier), true);
            AddMapping("visit_division_id", typeof(RowIdentifier), true);
            AddMapping("visit_division_sub_id", typeof(RowIdentifier), true);
            AddMapping("visit_duration", typeof(uint));
            AddMapping("visit_plan_date", typeof(UnixTimestamp), true);
            AddMapping("visit_plan_user_id", typeof(RowIdentifier));
            AddMapping("visit_reason", typeof(string));
            AddMapping("visit_shop_department_id", typeof(RowIdentifier));
            AddMapping("visit_shop_id", typeof(RowIdentifier), true);
            AddMapping("visit_time_end", typeof(UnixTimestamp));
            AddMapping("visit_time_start", typeof(UnixTimestamp));
            // Tour day and tour index are mapped as nullable int, so they may hold no value.
            AddMapping("visit_tourplanner_tour_day", typeof(int?));
            AddMapping("visit_tourplanner_tour_guid", typeof(string), true);
            AddMapping("visit_tourplanner_tour_index", typeof(int?));
            AddMapping("visit_type", typeof(string));
            // Whenever a save reaches an action that has this visit attached, visit_user_id and
            // visit_user_name are overwritten with the current user's values if they differ.
            AddMapping("visit_user_id", typeof(RowIdentifier));
            AddMapping("visit_user_name", typeof(string));
            AddMapping("visit_visit_config_id", typeof(RowIdentifier));
        }
    }
}
