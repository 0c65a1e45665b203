/*
 * Adapts a request status model to IMasterdataProcessStatus by reading its id, title, name and
 * type once in the constructor. Reassigning those properties on the model afterwards does not
 * change this object.
 */
using ALVITIA.Standard;
using Newtonsoft.Json;

namespace ALVITIA.Models
{
    [JsonObject(MemberSerialization.OptIn)]
    public sealed class MasterdataRequestStatus : MasterdataObject, IMasterdataProcessStatus
    {
        private readonly RequestStatusModel _request_status;
        private readonly RowIdentifier _id;
        private readonly string _request_status_title;
        private readonly string _request_status_name;
        private readonly string _request_status_type;

        public MasterdataRequestStatus(RequestStatusModel request_status)
        {
            _request_status = request_status;
            _id = request_status.id;
            _request_status_title = request_status.request_status_title;
            _request_status_name = request_status.request_status_name;
            _request_status_type = request_status.request_status_type;
        }

        /// <summary>
        /// The setters here and on the explicit interface properties discard the value, so the
        /// object stays read-only through either view.
        /// </summary>
        public RowIdentifier id { get => _id; set { } }
        public string request_status_title { get => _request_status_title; set { } }
        public string request_status_name { get => _request_status_name; set { } }
        public string request_status_type { get => _request_status_type; set { } }

        /// <summary>
        /// Explicit members give the interface the generic names id, title, name and type while the
        /// public properties keep the request-specific names.
        /// </summary>
        RowIdentifier IMasterdataProcessStatus.id { get => _id; set { } }
        string IMasterdataProcessStatus.title { get => _request_status_title; set { } }
        string IMasterdataProcessStatus.name { get => _request_status_name; set { } }
        string IMasterdataProcessStatus.type { get => _request_status_type; set { } }
    }
}
