/*
 * Maps one row of the postool_guideline2type_postool_layout table, linking a guideline row to a
 * layout-type row with an active flag and a group string. Each property reads and writes its value
 * through the base class by column name. The [Column] names, the [JsonProperty] names and the
 * table's AddMapping names must therefore stay identical. The two Get methods turn the stored
 * identifiers into related models.
 */
using Newtonsoft.Json;
using ALVITIA.DatabaseSchema;
using ALVITIA.Standard;
using ALVITIA.Standard.Attributes;
using ALVITIA.Standard.JsonConverters;

namespace ALVITIA.Models
{
    [Table("postool_guideline2type_postool_layout")]
    public class PostoolGuideline2typePostoolLayoutModel : Model<PostoolGuideline2typePostoolLayoutTable> {
        public PostoolGuideline2typePostoolLayoutModel(ModelParameters parameters) : base(parameters) {}
        /// <summary>
        /// The parameterless private constructor creates the model in New mode. The JSON
        /// constructor below instead takes server_id and id from the payload and creates the model
        /// in FromServer mode.
        /// </summary>
        private PostoolGuideline2typePostoolLayoutModel() : base(new ModelParameters { Mode = ModelCreationMode.New }) {}

        [JsonConstructor]
        private PostoolGuideline2typePostoolLayoutModel([JsonProperty("server_id")] ServerIdentifier server_id, [JsonProperty("id")] RowIdentifier id) : base(new ModelParameters { Mode = ModelCreationMode.FromServer, server_id = server_id, id = id }){}

        [Column("postool_guideline_id"), JsonProperty("postool_guideline_id")]
        public RowIdentifier postool_guideline_id { get { return GetPropertyValue<RowIdentifier>("postool_guideline_id"); } set {SetPropertyValue("postool_guideline_id",value);}}
	    
        /// <summary>
        /// Stored as a uint, and read from or written to JSON through UnsignedIntConverter rather
        /// than the default number handling.
        /// </summary>
        [Column("postool_guideline2type_postool_layout_is_active"), JsonProperty("postool_guideline2type_postool_layout_is_active"), JsonConverter(typeof(UnsignedIntConverter))]
        public uint postool_guideline2type_postool_layout_is_active { get { return GetPropertyValue<uint>("postool_guideline2type_postool_layout_is_active"); } set {SetPropertyValue("postool_guideline2type_postool_layout_is_active",value);}}
	    
        /// <summary>
        /// The getter turns a null stored value into an empty string, so callers never get null
        /// here.
        /// </summary>
        [Column("postool_layout_group"), JsonProperty("postool_layout_group")]
        public string postool_layout_group { get { return GetPropertyValue<string>("postool_layout_group") ?? string.Empty; } set {SetPropertyValue("postool_layout_group",value);}}
	    
        [Column("type_postool_layout_id"), JsonProperty("type_postool_layout_id")]
        public RowIdentifier type_postool_layout_id { get { return GetPropertyValue<RowIdentifier>("type_postool_layout_id"); } set {SetPropertyValue("type_postool_layout_id",value);}}

        /// <summary>
        /// Returns null when GetRelated returns null; otherwise it returns the first related row,
        /// or the default value when the result is empty.
        /// </summary>
        public PostoolGuidelineModel GetPostoolGuideline() { var related = GetRelated<PostoolGuidelineModel>(this.postool_guideline_id); return related == null ? null : System.Linq.Enumerable.FirstOrDefault(related); }
        public ListTypePostoolLayoutModel GetListTypePostoolLayout() { var related = GetRelated<ListTypePostoolLayoutModel>(this.type_postool_layout_id); return related == null ? null : System.Linq.Enumerable.FirstOrDefault(related); }
    }

    public sealed class PostoolGuideline2typePostoolLayoutTable : Table {
        /// <summary>
        /// The table name given here matches the [Table] attribute on the model. Each mapping below
        /// pairs a column name with the type that the model's getter reads it as.
        /// </summary>
        public PostoolGuideline2typePostoolLayoutTable() : base("postool_guideline2type_postool_layout", typeof(PostoolGuideline2typePostoolLayoutModel)) {
            AddMapping("postool_guideline_id", typeof(RowIdentifier));
            AddMapping("postool_guideline2type_postool_layout_is_active", typeof(uint));
            AddMapping("postool_layout_group", typeof(string));
            AddMapping("type_postool_layout_id", typeof(RowIdentifier));
        }
    }
}
