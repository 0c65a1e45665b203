/*
 * Adapts a ticket transition model to IMasterdataProcessTransition, reading its id, type, source
 * and ok and not-ok target status ids and button text once in the constructor. All values are
 * reachable only through explicit interface members.
 */
using ALVITIA.Standard;
using Newtonsoft.Json;

namespace ALVITIA.Models
{
    [JsonObject(MemberSerialization.OptIn)]
    public sealed class MasterdataTicketTransition : MasterdataObject, IMasterdataProcessTransition
    {
        private readonly TicketTransitionModel _ticket_transition;
        private readonly RowIdentifier _id;
        private readonly string _type;
        /// <summary>
        /// Through the interface these become source_status_id, target_status_id_ok and
        /// target_status_id_notok.
        /// </summary>
        private readonly RowIdentifier _ticket_transition_source_ticket_status_id;
        private readonly RowIdentifier _ticket_transition_target_ticket_status_id_ok;
        private readonly RowIdentifier _ticket_transition_target_ticket_status_id_notok;
        private readonly string _ticket_transition_button_text;
        private readonly string _ticket_transition_approval_email;

        public MasterdataTicketTransition(TicketTransitionModel ticket_transition)
        {
            _ticket_transition = ticket_transition;
            _id = ticket_transition.id;
            _type = ticket_transition.ticket_transition_type;
            _ticket_transition_source_ticket_status_id = ticket_transition.ticket_transition_source_ticket_status_id;
            _ticket_transition_target_ticket_status_id_ok = ticket_transition.ticket_transition_target_ticket_status_id_ok;
            _ticket_transition_target_ticket_status_id_notok = ticket_transition.ticket_transition_target_ticket_status_id_notok;
            _ticket_transition_button_text = ticket_transition.ticket_transition_button_text;
            // The model is not consulted here: approval_email always returns an empty string for
            // ticket transitions, unlike request transitions.
            _ticket_transition_approval_email = string.Empty;
        }

        /// <summary>
        /// There are no public properties, so reading any value requires a cast to
        /// IMasterdataProcessTransition.
        /// </summary>
        RowIdentifier IMasterdataProcessTransition.id => _id;
        string IMasterdataProcessTransition.type => _type;
        RowIdentifier IMasterdataProcessTransition.source_status_id => _ticket_transition_source_ticket_status_id;
        RowIdentifier IMasterdataProcessTransition.target_status_id_ok => _ticket_transition_target_ticket_status_id_ok;
        RowIdentifier IMasterdataProcessTransition.target_status_id_notok => _ticket_transition_target_ticket_status_id_notok;
        string IMasterdataProcessTransition.button_text => _ticket_transition_button_text;
        string IMasterdataProcessTransition.approval_email => _ticket_transition_approval_email;
    }
}
