/*
 * Adapts a request transition model to IMasterdataProcessTransition, reading its id, type, source
 * and two target status ids, button text and approval email once in the constructor. Every value
 * is exposed only through explicit interface members.
 */
using ALVITIA.Standard;
using Newtonsoft.Json;

namespace ALVITIA.Models
{
    [JsonObject(MemberSerialization.OptIn)]
    public sealed class MasterdataRequestTransition : MasterdataObject, IMasterdataProcessTransition
    {
        private readonly RequestTransitionModel _request_transition;
        private readonly RowIdentifier _id;
        private readonly string _type;
        /// <summary>
        /// The interface exposes these three ids as source_status_id, target_status_id_ok and
        /// target_status_id_notok.
        /// </summary>
        private readonly RowIdentifier _request_transition_source_request_status_id;
        private readonly RowIdentifier _request_transition_target_request_status_id_ok;
        private readonly RowIdentifier _request_transition_target_request_status_id_notok;
        private readonly string _request_transition_button_text;
        /// <summary>
        /// Unlike the ticket transition, the approval email here is read from the model.
        /// </summary>
        private readonly string _request_transition_approval_email; 

        public MasterdataRequestTransition(RequestTransitionModel request_transition)
        {
            _request_transition = request_transition;
            _id = request_transition.id;
            _type = request_transition.request_transition_type;
            _request_transition_source_request_status_id = request_transition.request_transition_source_request_status_id;
            _request_transition_target_request_status_id_ok = request_transition.request_transition_target_request_status_id_ok;
            _request_transition_target_request_status_id_notok = request_transition.request_transition_target_request_status_id_notok;
            _request_transition_button_text = request_transition.request_transition_button_text;
            _request_transition_approval_email = request_transition.request_transition_approval_email;
        }
        
        /// <summary>
        /// With no public properties, code holding the concrete type must cast to
        /// IMasterdataProcessTransition to read any of these values.
        /// </summary>
        RowIdentifier IMasterdataProcessTransition.id => _id;
        string IMasterdataProcessTransition.type => _type;
        RowIdentifier IMasterdataProcessTransition.source_status_id => _request_transition_source_request_status_id;
        RowIdentifier IMasterdataProcessTransition.target_status_id_ok => _request_transition_target_request_status_id_ok;
        RowIdentifier IMasterdataProcessTransition.target_status_id_notok => _request_transition_target_request_status_id_notok;
        string IMasterdataProcessTransition.button_text => _request_transition_button_text;
        string IMasterdataProcessTransition.approval_email => _request_transition_approval_email;
    }
}
