/*
 * Represents one row of the request_issue_data table, which ties a request issue id and a request
 * field id to a string value. RequestIssueDataTable registers the column names and types,
 * RequestIssueDataModel exposes the same columns as properties, and the two getters follow the
 * stored ids through the base GetRelated call.
 */
using System.Linq;
using ALVITIA.Standard;
using ALVITIA.DatabaseSchema;
using ALVITIA.Standard.Attributes;
using Newtonsoft.Json;

namespace ALVITIA.Models
{
    [Table("request_issue_data")]
    public sealed class RequestIssueDataModel : Model<RequestIssueDataTable>
    {
        public RequestIssueDataModel(ModelParameters parameters) : base(parameters) { }

        private RequestIssueDataModel() : base(new ModelParameters { Mode = ModelCreationMode.Default }) { }

        /// <summary>
        /// Newtonsoft.Json picks this constructor when deserializing, which builds the model in
        /// Server mode from the JSON server_id and id.
        /// </summary>
        [JsonConstructor]
        private RequestIssueDataModel([JsonProperty("server_id")] ServerIdentifier server_id,
            [JsonProperty("id")] RowIdentifier id)
           : base(new ModelParameters { Mode = ModelCreationMode.Server, server_id = server_id, id = id })
        { }

        /// <summary>
        /// Returns null both when GetRelated yields null and when it yields no matches; if there
        /// are several matches, only the first is kept.
        /// </summary>
        public RequestIssueModel GetRequestIssue()
        {
            var objects = base.GetRelated<RequestIssueModel>(request_issue_data_request_issue_id);
            return objects?.FirstOrDefault();
        }

        public RequestFieldModel GetRequestField()
        {
            var objects = base.GetRelated<RequestFieldModel>(request_issue_data_request_field_id);
            return objects?.FirstOrDefault();
        }

        [Column("request_issue_data_request_field_id"), JsonProperty("request_issue_data_request_field_id")]
        public RowIdentifier request_issue_data_request_field_id
        {
            // The getter and setter share one key, so changing it on only one side would stop
            // values from round-tripping.
            get => GetPropertyValue<RowIdentifier>(2887642169451566009uL);
            set => SetPropertyValue(2887642169451566009uL, value);
        }

        [Column("request_issue_data_request_issue_id"), JsonProperty("request_issue_data_request_issue_id")]
        public RowIdentifier request_issue_data_request_issue_id
        {
            get => GetPropertyValue<RowIdentifier>(15869527250185718649uL);
            set => SetPropertyValue(15869527250185718649uL, value);
        }

        [Column("request_issue_data_value"), JsonProperty("request_issue_data_value")]
        public string request_issue_data_value
        {
            // A stored null reads back as an empty string.
            get => GetPropertyValue<string>(7366272859621204501uL) ?? string.Empty;
            set => SetPropertyValue(7366272859621204501uL, value);
        }
    }

    public sealed class RequestIssueDataTable : Table
    {
        public RequestIssueDataTable() : base("request_issue_data", typeof(RequestIssueDataModel))
        {
            AddMapping(@"request_issue_data_request_field_id", typeof(RowIdentifier));
            AddMapping(@"request_issue_data_request_issue_id", typeof(RowIdentifier));
            AddMapping(@"request_issue_data_value", typeof(string));
        }
    }
}
