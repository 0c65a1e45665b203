/*
 * Describes the ticket_form_tab table by passing its name and row model type to the base Table,
 * then registering each column name with the .NET type its values take.
 */
using System;
using ALVITIA.AppFramework;
using ALVITIA.DatabaseSchema;
using ALVITIA.Standard;
namespace ALVITIA.Models
{
    #region Public Classes

    /// <summary>
    /// The database structure of the ticket_form_tab table.
    /// </summary>
    public sealed class TicketFormTabTable : Table
    {
        #region Public Methods

        /// <summary>
        /// Initializes a new instance of the <see cref="TicketFormTabTable"/> class.
        /// </summary>
        public TicketFormTabTable() :
            base("ticket_form_tab", typeof(TicketFormTabModel))
        {
            // Columns are registered in alphabetical order of their names, a pattern any new
            // mapping can follow.
            this.AddMapping("ticket_form_tab_name", typeof(string));
            this.AddMapping("ticket_form_tab_order", typeof(UInt32));
            // The four read and write flags, for app and web, are mapped as UInt32 rather than
            // bool.
            this.AddMapping("ticket_form_tab_read_in_app", typeof(UInt32));
            this.AddMapping("ticket_form_tab_read_in_web", typeof(UInt32));
            this.AddMapping("ticket_form_tab_read_ticket_rule_code", typeof(string));
            // This column is mapped as RowIdentifier rather than a numeric type.
            this.AddMapping("ticket_form_tab_ticket_form_id", typeof(RowIdentifier));
            this.AddMapping("ticket_form_tab_title", typeof(string));
            this.AddMapping("ticket_form_tab_write_in_app", typeof(UInt32));
            this.AddMapping("ticket_form_tab_write_in_web", typeof(UInt32));
            this.AddMapping("ticket_form_tab_write_ticket_rule_code", typeof(string));
        }

        #endregion
    }

    #endregion
}
