/*
 * Maps the ticket_issue_data table, whose rows tie a ticket issue and a ticket field together by
 * their row identifiers and hold a string value. TicketIssueDataTable registers the three columns
 * and their types. TicketIssueDataModel exposes those columns as properties and turns each foreign
 * key into its related model through GetRelated.
 */
using System.Linq;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using ALVITIA.DatabaseSchema;
using ALVITIA.Standard;
using ALVITIA.Standard.Attributes;

namespace ALVITIA.Models
{
    public sealed class TicketIssueDataTable : Table
    {
        public TicketIssueDataTable() : base("ticket_issue_data", typeof(TicketIssueDataModel))
        {
            AddMapping("ticket_issue_data_ticket_field_id", typeof(RowIdentifier));
            AddMapping("ticket_issue_data_ticket_issue_id", typeof(RowIdentifier));
            AddMapping("ticket_issue_data_value", typeof(string));
        }
    }

    [Table("ticket_issue_data")]
    public sealed class TicketIssueDataModel : Model<TicketIssueDataTable>
    {
        public TicketIssueDataModel(ModelParameters parameters) : base(parameters) { }
        private TicketIssueDataModel() : base(new ModelParameters() { Mode = ModelCreationMode.Created }) { }
        /// <summary>
        /// Json.NET builds the model through this constructor, binding server_id and id from the
        /// JSON so the base model starts in Deserialized mode with its identity set; the column
        /// properties are then filled through their setters.
        /// </summary>
        [JsonConstructor]
        private TicketIssueDataModel([JsonProperty] ServerIdentifier server_id,
                                     [JsonProperty] RowIdentifier id) :
        base(new ModelParameters() { Mode = ModelCreationMode.Deserialized, server_id = server_id, id = id }) { }

        /// <summary>
        /// Get the ticket issue linked by this ticket issue data (if any)
        /// </summary>
        public TicketIssueModel GetTicketIssue()
        {
            // The null-conditional returns null both when GetRelated yields null and when it
            // yields no rows; with several matches only the first is returned.
            var result = GetRelated<TicketIssueModel>(ticket_issue_data_ticket_issue_id);
            return result?.FirstOrDefault();
        }

        /// <summary>
        /// Get the ticket field linked by this ticket issue data (if any)
        /// </summary>
        public TicketFieldModel GetTicketField()
        {
            var result = GetRelated<TicketFieldModel>(ticket_issue_data_ticket_field_id);
            return result?.FirstOrDefault();
        }

        #region Properties

        [Column("ticket_issue_data_ticket_field_id")][JsonProperty("ticket_issue_data_ticket_field_id")]
        public RowIdentifier ticket_issue_data_ticket_field_id
        {
            get { return GetPropertyValue<RowIdentifier>(); }
            set { SetPropertyValue(value); }
        }

        [Column("ticket_issue_data_ticket_issue_id")][JsonProperty("ticket_issue_data_ticket_issue_id")]
        public RowIdentifier ticket_issue_data_ticket_issue_id
        {
            get { return GetPropertyValue<RowIdentifier>(); }
            set { SetPropertyValue(value); }
        }

        [Column("ticket_issue_data_value")][JsonProperty("ticket_issue_data_value")]
        public string ticket_issue_data_value
        {
            // A null stored value reads back as string.Empty, so callers can use the result
            // without a null check.
            get { return GetPropertyValue<string>() ?? string.Empty; }
            set { SetPropertyValue(value); }
        }
        #endregion
    }
}
