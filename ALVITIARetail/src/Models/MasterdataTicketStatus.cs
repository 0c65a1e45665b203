/*
 * Adapts a ticket status model to IMasterdataProcessStatus, reading id, title, name and type once
 * at construction. Later reassignments on the model are not seen by this object.
 */
using ALVITIA.Standard;
using Newtonsoft.Json;

namespace ALVITIA.Models
{
    [JsonObject(MemberSerialization.OptIn)]
    public sealed class MasterdataTicketStatus : MasterdataObject, IMasterdataProcessStatus
    {
        private readonly TicketStatusModel _ticket_status;
        private readonly RowIdentifier _id;
        private readonly string _ticket_status_title;
        private readonly string _ticket_status_name;
        private readonly string _ticket_status_type;

        public MasterdataTicketStatus(TicketStatusModel ticket_status)
        {
            _ticket_status = ticket_status;
            _id = ticket_status.id;
            _ticket_status_title = ticket_status.ticket_status_title;
            _ticket_status_name = ticket_status.ticket_status_name;
            _ticket_status_type = ticket_status.ticket_status_type;
        }

        /// <summary>
        /// All setters, public and explicit, do nothing, so assigning through either view leaves
        /// the values unchanged.
        /// </summary>
        public RowIdentifier id { get => _id; set { } }
        public string ticket_status_title { get => _ticket_status_title; set { } }
        public string ticket_status_name { get => _ticket_status_name; set { } }
        public string ticket_status_type { get => _ticket_status_type; set { } }

        /// <summary>
        /// The interface sees the generic names while the public properties keep the
        /// ticket-specific ones.
        /// </summary>
        RowIdentifier IMasterdataProcessStatus.id { get => _id; set { } }
        string IMasterdataProcessStatus.title { get => _ticket_status_title; set { } }
        string IMasterdataProcessStatus.name { get => _ticket_status_name; set { } }
        string IMasterdataProcessStatus.type { get => _ticket_status_type; set { } }
    }
}
