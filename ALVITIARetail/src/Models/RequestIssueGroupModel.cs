/*
 * Maps the request_issue_group table to RequestIssueGroupModel, whose only column is a
 * RowIdentifier named dummy; RequestIssueGroupTable registers that same column and type.
 */
using ALVITIA.Standard;
using ALVITIA.DatabaseSchema;
using ALVITIA.Standard.Attributes;
using Newtonsoft.Json;

namespace ALVITIA.Models
{
    [Table("request_issue_group")]
    public sealed class RequestIssueGroupModel : Model<RequestIssueGroupTable>
    {
        public RequestIssueGroupModel(ModelParameters parameters) : base(parameters) { }

        private RequestIssueGroupModel() : base(new ModelParameters { Mode = ModelCreationMode.Default }) { }

        /// <summary>
        /// Used by Newtonsoft.Json during deserialization to create the model in Server mode from
        /// the JSON server_id and id.
        /// </summary>
        [JsonConstructor]
        private RequestIssueGroupModel([JsonProperty("server_id")] ServerIdentifier server_id,
            [JsonProperty("id")] RowIdentifier id)
           : base(new ModelParameters { Mode = ModelCreationMode.Server, server_id = server_id, id = id })
        { }

        [Column("dummy"), JsonProperty("dummy")]
        public RowIdentifier dummy
        {
            // Read and write use the same fixed key into the base model's property storage.
            get => GetPropertyValue<RowIdentifier>(7359833213936181941uL);
            set => SetPropertyValue(7359833213936181941uL, value);
        }
    }

    public sealed class RequestIssueGroupTable : Table
    {
        public RequestIssueGroupTable() : base("request_issue_group", typeof(RequestIssueGroupModel))
        {
            AddMapping(@"dummy", typeof(RowIdentifier));
        }
    }
}
