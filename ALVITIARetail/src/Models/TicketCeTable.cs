/*
 * Declares the ticket_ce table schema and ties it to TicketCeModel. The constructor registers one
 * mapping per column, each with its name and CLR type, and these match the model's Column
 * properties one for one. Three columns get the extra true argument, the same ones the model marks
 * Indexed.
 */
namespace ALVITIA.Models
{
  using DatabaseSchema;
  using Standard;

  public sealed class TicketCeTable : Table
  {
    /// <summary>
    /// The table name and model type given to the base must agree with the model's Table attribute
    /// and its generic argument.
    /// </summary>
    public TicketCeTable() : base("ticket_ce", typeof(TicketCeModel))
    {
      // Id columns map to RowIdentifier; text-like values such as dates and codes are kept as
      // strings.
      AddMapping("fms_survey_action_id", typeof(RowIdentifier));
      AddMapping("postool_id", typeof(RowIdentifier));
      AddMapping("product_id", typeof(RowIdentifier));
      AddMapping("shop_contact_id", typeof(RowIdentifier));
      AddMapping("ticket_ce_assigned_to", typeof(string));
      AddMapping("ticket_ce_category", typeof(string));
      AddMapping("ticket_ce_comment", typeof(string));
      AddMapping("ticket_ce_comment2", typeof(string));
      AddMapping("ticket_ce_comment3", typeof(string));
      AddMapping("ticket_ce_comment4", typeof(string));
      AddMapping("ticket_ce_comment6", typeof(string));
      AddMapping("ticket_ce_comment7", typeof(string));
      AddMapping("ticket_ce_confirm_date", typeof(string));
      // The true flag is set only on the division cluster, division and shop id columns.
      AddMapping("ticket_ce_division_cluster_id", typeof(RowIdentifier), true);
      AddMapping("ticket_ce_division_id", typeof(RowIdentifier), true);
      AddMapping("ticket_ce_email_cc_user_id", typeof(RowIdentifier));
      AddMapping("ticket_ce_id_followup", typeof(RowIdentifier));
      AddMapping("ticket_ce_label", typeof(string));
      AddMapping("ticket_ce_pickup_date_desired", typeof(string));
      AddMapping("ticket_ce_priority", typeof(string));
      AddMapping("ticket_ce_shop_id", typeof(RowIdentifier), true);
      AddMapping("ticket_ce_spare_parts", typeof(string));
      AddMapping("ticket_ce_status", typeof(string));
      AddMapping("ticket_ce_target_date", typeof(string));
      AddMapping("ticket_ce_target_shop_paceline_id", typeof(string));
      // Counts and work times map to uint, and the three time columns map to UnixTimestamp,
      // matching the model's typed getters.
      AddMapping("ticket_ce_technicians_planned", typeof(uint));
      AddMapping("ticket_ce_time_created", typeof(UnixTimestamp));
      AddMapping("ticket_ce_time_done", typeof(UnixTimestamp));
      AddMapping("ticket_ce_time_technician_done", typeof(UnixTimestamp));
      AddMapping("ticket_ce_todo", typeof(string));
      AddMapping("ticket_ce_todo_description", typeof(string));
      AddMapping("ticket_ce_todo_reason", typeof(string));
      AddMapping("ticket_ce_user_company_technician", typeof(string));
      AddMapping("ticket_ce_worktime", typeof(uint));
      AddMapping("ticket_ce_worktime_planned", typeof(uint));
      AddMapping("user_id", typeof(RowIdentifier));
    }
  }
}
