/*
 * Maps one row of the postool_layout table, tying a layout to a postool, a guideline, a layout
 * type, a sis row and a type_postool row. It also holds a group, five single rendering-file GUID
 * columns and one comma-separated GUID list. Properties are read and written through the base
 * class by column name, matching PostoolLayoutTable's mappings. The Get methods resolve stored
 * identifiers to related models, and the display-name overrides combine those lookups into a
 * label. GetPostoolRenderingGuids flattens all six GUID columns into one list.
 */
using System;
using System.Collections.Immutable;
using System.Linq;
using System.Text;
using Xamarin.Forms;
using Newtonsoft.Json;
using ALVITIA.DatabaseSchema;
using ALVITIA.Standard;
using ALVITIA.Standard.Attributes;
using ALVITIA.Standard.JsonConverters;

namespace ALVITIA.Models
{
    [Table("postool_layout")]
    public sealed class PostoolLayoutModel : Model<PostoolLayoutTable> {
        public PostoolLayoutModel(ModelParameters parameters) : base(parameters) {}
        private PostoolLayoutModel() : base(new ModelParameters { Mode = ModelCreationMode.New }) {}

        /// <summary>
        /// Deserialization entry point: builds the model in FromServer mode from the server_id and
        /// id in the JSON.
        /// </summary>
        [JsonConstructor]
        private PostoolLayoutModel([JsonProperty("server_id")] ServerIdentifier server_id, [JsonProperty("id")] RowIdentifier id) : base(new ModelParameters { Mode = ModelCreationMode.FromServer, server_id = server_id, id = id }){}

        [Column("postool_guideline_id"), JsonProperty("postool_guideline_id")]
        public RowIdentifier postool_guideline_id { get { return GetPropertyValue<RowIdentifier>("postool_guideline_id"); } set {SetPropertyValue("postool_guideline_id",value);}}
	    
        [Column("postool_layout_group"), JsonProperty("postool_layout_group")]
        public string postool_layout_group { get { return GetPropertyValue<string>("postool_layout_group") ?? string.Empty; } set {SetPropertyValue("postool_layout_group",value);}}
	    
        [Column("postool_layout_postool_id"), JsonProperty("postool_layout_postool_id")]
        public RowIdentifier postool_layout_postool_id { get { return GetPropertyValue<RowIdentifier>("postool_layout_postool_id"); } set {SetPropertyValue("postool_layout_postool_id",value);}}
	    
        /// <summary>
        /// Columns guid1 to guid5 each hold a string that GetPostoolRenderingGuids reads. A value
        /// containing commas is split there just like the list column.
        /// </summary>
        [Column("postool_layout_rendering_file_guid1"), JsonProperty("postool_layout_rendering_file_guid1")]
        public string postool_layout_rendering_file_guid1 { get { return GetPropertyValue<string>("postool_layout_rendering_file_guid1") ?? string.Empty; } set {SetPropertyValue("postool_layout_rendering_file_guid1",value);}}
	    
        [Column("postool_layout_rendering_file_guid2"), JsonProperty("postool_layout_rendering_file_guid2")]
        public string postool_layout_rendering_file_guid2 { get { return GetPropertyValue<string>("postool_layout_rendering_file_guid2") ?? string.Empty; } set {SetPropertyValue("postool_layout_rendering_file_guid2",value);}}
	    
        [Column("postool_layout_rendering_file_guid3"), JsonProperty("postool_layout_rendering_file_guid3")]
        public string postool_layout_rendering_file_guid3 { get { return GetPropertyValue<string>("postool_layout_rendering_file_guid3") ?? string.Empty; } set {SetPropertyValue("postool_layout_rendering_file_guid3",value);}}
	    
        [Column("postool_layout_rendering_file_guid4"), JsonProperty("postool_layout_rendering_file_guid4")]
        public string postool_layout_rendering_file_guid4 { get { return GetPropertyValue<string>("postool_layout_rendering_file_guid4") ?? string.Empty; } set {SetPropertyValue("postool_layout_rendering_file_guid4",value);}}
	    
        [Column("postool_layout_rendering_file_guid5"), JsonProperty("postool_layout_rendering_file_guid5")]
        public string postool_layout_rendering_file_guid5 { get { return GetPropertyValue<string>("postool_layout_rendering_file_guid5") ?? string.Empty; } set {SetPropertyValue("postool_layout_rendering_file_guid5",value);}}
	    
        /// <summary>
        /// Comma-separated GUID list; in GetPostoolRenderingGuids its entries come after those of
        /// guid1 to guid5.
        /// </summary>
        [Column("postool_layout_rendering_file_guids"), JsonProperty("postool_layout_rendering_file_guids")]
        public string postool_layout_rendering_file_guids { get { return GetPropertyValue<string>("postool_layout_rendering_file_guids") ?? string.Empty; } set {SetPropertyValue("postool_layout_rendering_file_guids",value);}}
	    
        [Column("postool_layout_sis_id"), JsonProperty("postool_layout_sis_id")]
        public RowIdentifier postool_layout_sis_id { get { return GetPropertyValue<RowIdentifier>("postool_layout_sis_id"); } set {SetPropertyValue("postool_layout_sis_id",value);}}
	    
        /// <summary>
        /// This is the id used to look up the layout type for both display names.
        /// </summary>
        [Column("postool_layout_type_postool_layout_id"), JsonProperty("postool_layout_type_postool_layout_id")]
        public RowIdentifier postool_layout_type_postool_layout_id { get { return GetPropertyValue<RowIdentifier>("postool_layout_type_postool_layout_id"); } set {SetPropertyValue("postool_layout_type_postool_layout_id",value);}}
	    
        [Column("type_postool_id"), JsonProperty("type_postool_id")]
        public RowIdentifier type_postool_id { get { return GetPropertyValue<RowIdentifier>("type_postool_id"); } set {SetPropertyValue("type_postool_id",value);}}

        /// <summary>
        /// Each lookup returns null when GetRelated returns null; otherwise it returns the first
        /// related row, or the default value when none exists.
        /// </summary>
        public PostoolGuidelineModel GetPostoolGuideline() { var related = GetRelated<PostoolGuidelineModel>(this.postool_guideline_id); return related == null ? null : System.Linq.Enumerable.FirstOrDefault(related); }
        public SisModel GetSis() { var related = GetRelated<SisModel>(this.postool_layout_sis_id); return related == null ? null : System.Linq.Enumerable.FirstOrDefault(related); }
        public PostoolModel GetPostool() { var related = GetRelated<PostoolModel>(this.postool_layout_postool_id); return related == null ? null : System.Linq.Enumerable.FirstOrDefault(related); }
        public ListTypePostoolLayoutModel GetListTypePostoolLayout() { var related = GetRelated<ListTypePostoolLayoutModel>(this.postool_layout_type_postool_layout_id); return related == null ? null : System.Linq.Enumerable.FirstOrDefault(related); }

        /// <summary>
        /// Reads the six GUID columns in the order guid1 to guid5, then the list, splits every
        /// value on commas and drops empty pieces. Example: guid1 "a", guid2 "" and list "b,,c"
        /// give ["a", "b", "c"]. Entries are neither trimmed nor de-duplicated, so "b, c" yields
        /// "b" and " c", and a GUID stored in two columns appears twice.
        /// </summary>
        public ImmutableArray<string> GetPostoolRenderingGuids() {
            return ImmutableArray.ToImmutableArray(
                new [] { postool_layout_rendering_file_guid1, postool_layout_rendering_file_guid2, postool_layout_rendering_file_guid3, postool_layout_rendering_file_guid4, postool_layout_rendering_file_guid5, postool_layout_rendering_file_guids }
                    .SelectMany(s => s?.Split(',') ?? new string[0]).Where(s => !string.IsNullOrEmpty(s)));
        }

        /// <summary>
        /// Builds the label from the layout type name, then appends the guideline part and an old
        /// marker. Example: type name "Front", guideline "Spring" and group "A" give "Front (T:
        /// Spring, A)", where T is the translation of "#guideline".
        /// </summary>
        protected override string _getDisplayNameLong() {
            var builder = new StringBuilder();
            var postoolLayout = GetListTypePostoolLayout();
            if(postoolLayout != null) {
                builder.Append(postoolLayout.type_postool_layout_name);
            } else {
                // Without a layout type row, the raw identifier is appended instead, formatted by
                // its ToString.
                builder.Append(postool_layout_type_postool_layout_id);
            }
            var postoolGuideline = GetPostoolGuideline();
            if(postoolGuideline != null) {
                builder.Append(" (");
                builder.Append(TranslationExtensions.Translate("#guideline"));
                builder.Append(": ");
                builder.Append(postoolGuideline.postool_guideline_name);
                // The group appears only inside the guideline parentheses, so it is never shown
                // when no guideline is found.
                if(!String.IsNullOrEmpty(postool_layout_group)) {
                    builder.Append(", ");
                    builder.Append(postool_layout_group);
                }
                builder.Append(")");
            }
            // Rows whose id is at or above Model.OFFSET_QUEUE_ID_TRANSLATE get a translated "#old"
            // suffix.
            if(id >= Model.OFFSET_QUEUE_ID_TRANSLATE) {
                builder.Append(" (");
                builder.Append(TranslationExtensions.Translate("#old"));
                builder.Append(")");
            }
            return builder.ToString();
        }
        /// <summary>
        /// Builds the same text as _getDisplayNameLong through identical steps, so the short and
        /// long labels match.
        /// </summary>
        protected override string _getDisplayNameShort() {
            var builder = new StringBuilder();
            var postoolLayout = GetListTypePostoolLayout();
            if(postoolLayout != null) {
                builder.Append(postoolLayout.type_postool_layout_name);
            } else {
                builder.Append(postool_layout_type_postool_layout_id);
            }
            var postoolGuideline = GetPostoolGuideline();
            if(postoolGuideline != null) {
                builder.Append(" (");
                builder.Append(TranslationExtensions.Translate("#guideline"));
                builder.Append(": ");
                builder.Append(postoolGuideline.postool_guideline_name);
                if(!String.IsNullOrEmpty(postool_layout_group)) {
                    builder.Append(", ");
                    builder.Append(postool_layout_group);
                }
                builder.Append(")");
            }
            if(id >= Model.OFFSET_QUEUE_ID_TRANSLATE) {
                builder.Append(" (");
                builder.Append(TranslationExtensions.Translate("#old"));
                builder.Append(")");
            }
            return builder.ToString();
        }

        /// <summary>
        /// Formats the row id and its main link fields into one line for logs. Values are inserted
        /// as they are, so an empty group prints as nothing after its equals sign.
        /// </summary>
        public string GetShortDebugName() {
            return $"(postool_layout_id = {this.id}, type_postool_layout_id = {this.postool_layout_type_postool_layout_id}, " +
                $"postool_guideline_id = {this.postool_guideline_id}, postool_layout_group = {this.postool_layout_group}, " +
                $"postool_layout_postool_id = {this.postool_layout_postool_id})";
        }
    }

    public sealed class PostoolLayoutTable : Table {
        /// <summary>
        /// Registers all twelve data columns under the same names and types that the model's
        /// properties use. The table name matches the model's [Table] attribute.
        /// </summary>
        public PostoolLayoutTable() : base("postool_layout", typeof(PostoolLayoutModel)) {
            AddMapping("postool_guideline_id", typeof(RowIdentifier));
            AddMapping("postool_layout_group", typeof(string));
            AddMapping("postool_layout_postool_id", typeof(RowIdentifier));
            AddMapping("postool_layout_rendering_file_guid1", typeof(string));
            AddMapping("postool_layout_rendering_file_guid2", typeof(string));
            AddMapping("postool_layout_rendering_file_guid3", typeof(string));
            AddMapping("postool_layout_rendering_file_guid4", typeof(string));
            AddMapping("postool_layout_rendering_file_guid5", typeof(string));
            AddMapping("postool_layout_rendering_file_guids", typeof(string));
            AddMapping("postool_layout_sis_id", typeof(RowIdentifier));
            AddMapping("postool_layout_type_postool_layout_id", typeof(RowIdentifier));
            AddMapping("type_postool_id", typeof(RowIdentifier));
        }
    }
}
