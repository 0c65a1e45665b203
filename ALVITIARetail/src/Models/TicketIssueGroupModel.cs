/*
 * Maps the ticket_issue_group table, which registers a single RowIdentifier column named dummy,
 * and pairs it with a model that exposes that column as its only property. The model has three
 * construction paths: from caller parameters, freshly created, or rebuilt by Json.NET with its
 * server and row identifiers.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using ALVITIA.DatabaseSchema;
using ALVITIA.Standard;
using ALVITIA.Standard.Attributes;

namespace ALVITIA.Models
{
    public sealed class TicketIssueGroupTable : Table
    {
        public TicketIssueGroupTable() : base("ticket_issue_group", typeof(TicketIssueGroupModel))
        {
            AddMapping("dummy", typeof(RowIdentifier));
        }
    }

    [Table("ticket_issue_group")]
    public sealed class TicketIssueGroupModel : Model<TicketIssueGroupTable>
    {
        public TicketIssueGroupModel(ModelParameters parameters) : base(parameters) { }
        private TicketIssueGroupModel() : base(new ModelParameters() { Mode = ModelCreationMode.Created }) { }
        [JsonConstructor]
        private TicketIssueGroupModel([JsonProperty] ServerIdentifier server_id,
                                      [JsonProperty] RowIdentifier id) :
        base(new ModelParameters() { Mode = ModelCreationMode.Deserialized, server_id = server_id, id = id })
        {
        }

        #region Properties

        [Column("dummy")][JsonProperty("dummy")] public RowIdentifier dummy
        {
            get { return GetPropertyValue<RowIdentifier>(); }
            set { SetPropertyValue(value); }
        }
        #endregion
    }
}
