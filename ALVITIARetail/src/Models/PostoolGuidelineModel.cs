/*
 * Maps one row of the postool_guideline table: a base identifier, start and end timestamps, a name
 * and a status string. Property access goes through the base class, keyed by column name, matching
 * the mappings that PostoolGuidelineTable registers. Status turns the raw status string into a
 * PostoolGuidelineStatus value.
 */
using Newtonsoft.Json;
using ALVITIA.DatabaseSchema;
using ALVITIA.Standard;
using ALVITIA.Standard.Attributes;
using ALVITIA.Standard.JsonConverters;

namespace ALVITIA.Models
{
    [Table("postool_guideline")]
    public sealed class PostoolGuidelineModel : Model<PostoolGuidelineTable> {
        public PostoolGuidelineModel(ModelParameters parameters) : base(parameters) {}
        private PostoolGuidelineModel() : base(new ModelParameters { Mode = ModelCreationMode.New }) {}

        /// <summary>
        /// Used by JSON deserialization: server_id and id from the payload are passed to the base
        /// in FromServer mode.
        /// </summary>
        [JsonConstructor]
        private PostoolGuidelineModel([JsonProperty("server_id")] ServerIdentifier server_id, [JsonProperty("id")] RowIdentifier id) : base(new ModelParameters { Mode = ModelCreationMode.FromServer, server_id = server_id, id = id }){}

        [Column("postool_guideline_base_id"), JsonProperty("postool_guideline_base_id")]
        public RowIdentifier postool_guideline_base_id { get { return GetPropertyValue<RowIdentifier>("postool_guideline_base_id"); } set {SetPropertyValue("postool_guideline_base_id",value);}}
	    
        /// <summary>
        /// Both date columns hold a UnixTimestamp and go through UnixTimestampWrittenOutConverter
        /// when serialized to or from JSON.
        /// </summary>
        [Column("postool_guideline_date_end"), JsonProperty("postool_guideline_date_end"), JsonConverter(typeof(UnixTimestampWrittenOutConverter))]
        public UnixTimestamp postool_guideline_date_end { get { return GetPropertyValue<UnixTimestamp>("postool_guideline_date_end"); } set {SetPropertyValue("postool_guideline_date_end",value);}}
	    
        [Column("postool_guideline_date_start"), JsonProperty("postool_guideline_date_start"), JsonConverter(typeof(UnixTimestampWrittenOutConverter))]
        public UnixTimestamp postool_guideline_date_start { get { return GetPropertyValue<UnixTimestamp>("postool_guideline_date_start"); } set {SetPropertyValue("postool_guideline_date_start",value);}}
	    
        [Column("postool_guideline_name"), JsonProperty("postool_guideline_name")]
        public string postool_guideline_name { get { return GetPropertyValue<string>("postool_guideline_name") ?? string.Empty; } set {SetPropertyValue("postool_guideline_name",value);}}
	    
        /// <summary>
        /// Raw status text. A null value is read back as an empty string, which Status maps to
        /// NONE.
        /// </summary>
        [Column("postool_guideline_status"), JsonProperty("postool_guideline_status")]
        public string postool_guideline_status { get { return GetPropertyValue<string>("postool_guideline_status") ?? string.Empty; } set {SetPropertyValue("postool_guideline_status",value);}}

        /// <summary>
        /// Matches the raw string exactly and case-sensitively: "CURRENT" gives CURRENT, but
        /// "current", an empty string or any unknown text falls to NONE. Adding a status means
        /// adding both a case here and the enum member.
        /// </summary>
        public PostoolGuidelineStatus Status {
            get {
                switch (postool_guideline_status) {
                    case "CANCEL": return PostoolGuidelineStatus.CANCEL;
                    case "PLANNED": return PostoolGuidelineStatus.PLANNED;
                    case "CURRENT": return PostoolGuidelineStatus.CURRENT;
                    case "HISTORY": return PostoolGuidelineStatus.HISTORY;
                    default: return PostoolGuidelineStatus.NONE;
                }
            }
        }
    }

    public sealed class PostoolGuidelineTable : Table {
        /// <summary>
        /// Registers the five data columns with the types that the model's getters use. The name
        /// passed to the base must match the model's [Table] attribute.
        /// </summary>
        public PostoolGuidelineTable() : base("postool_guideline", typeof(PostoolGuidelineModel)) {
            AddMapping("postool_guideline_base_id", typeof(RowIdentifier));
            AddMapping("postool_guideline_date_end", typeof(UnixTimestamp));
            AddMapping("postool_guideline_date_start", typeof(UnixTimestamp));
            AddMapping("postool_guideline_name", typeof(string));
            AddMapping("postool_guideline_status", typeof(string));
        }
    }
}
