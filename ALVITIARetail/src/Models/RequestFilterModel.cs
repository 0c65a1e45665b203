/*
 * Represents one row of the request_filter table, holding a code, name, title and a link to a
 * request list type issue. Properties are stored through the base Model's property accessors, and
 * GetRequestListTypeIssue resolves the link with GetRelated. Unlike the other models here, the
 * class is not sealed.
 */
using ALVITIA.DatabaseSchema;
using ALVITIA.Standard;
using ALVITIA.Standard.Attributes;
using ALVITIA.Standard.JsonConverters;
using Newtonsoft.Json;

using System.Linq;

namespace ALVITIA.Models
{
    [Table("request_filter")]
    public class RequestFilterModel : Model<RequestFilterTable>
    {
        public RequestFilterModel(ModelParameters parameters) : base(parameters) { }

        /// <summary>
        /// Newtonsoft.Json calls this when deserializing; the model is loaded from server_id and
        /// id.
        /// </summary>
        [JsonConstructor]
        private RequestFilterModel([JsonProperty] ServerIdentifier server_id, [JsonProperty] RowIdentifier id) : base(new ModelParameters
        {
            Mode = ModelCreationMode.Load,
            server_id = server_id,
            id = id
        }) { }

        private RequestFilterModel() : base(new ModelParameters { Mode = ModelCreationMode.Create }) { }

        public RequestListTypeIssueModel GetRequestListTypeIssue()
        {
            // Returns null when GetRelated gives null; otherwise it returns the first related row,
            // or null if there is none.
            var result = GetRelated<RequestListTypeIssueModel>( request_filter_request_type_issue_id);
            if ( result == null)
                return null;
            return result.FirstOrDefault();
        }

		#region properties

		[Column("request_filter_code")]
		[JsonProperty("request_filter_code")]
		public string request_filter_code
		{
			// Text columns fall back to an empty string, so reads never yield null.
			get => GetPropertyValue<string>() ?? string.Empty;
			set => SetPropertyValue(value);
		}
		[Column("request_filter_name")]
		[JsonProperty("request_filter_name")]
		public string request_filter_name
		{
			get => GetPropertyValue<string>() ?? string.Empty;
			set => SetPropertyValue(value);
		}
		[Column("request_filter_request_type_issue_id")]
		[JsonProperty("request_filter_request_type_issue_id")]
		public RowIdentifier request_filter_request_type_issue_id
		{
			get => GetPropertyValue<RowIdentifier>();
			set => SetPropertyValue(value);
		}
		[Column("request_filter_title")]
		[JsonProperty("request_filter_title")]
		public string request_filter_title
		{
			get => GetPropertyValue<string>() ?? string.Empty;
			set => SetPropertyValue(value);
		}

        #endregion properties
    } // class RequestFilterModel
}
