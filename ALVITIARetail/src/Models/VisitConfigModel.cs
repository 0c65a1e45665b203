/*
 * Maps a row of the visit_config table onto a model. Its five columns are read and written through
 * hashed property keys in the base Model. Three related list records are resolved from their id
 * columns, and the Data property parses the visit_config_data JSON. VisitConfigTable registers the
 * same column names and types, paired with VisitConfigModel as the model type. Display names use
 * the label, or a translated prefix plus the id when the label is empty.
 */
using System.Linq;
using ALVITIA.Standard.Attributes;
using Newtonsoft.Json;
using ALVITIA.DatabaseSchema;
using ALVITIA.Standard;

namespace ALVITIA.Models
{
    [Table("visit_config")]
    public sealed class VisitConfigModel : Model<VisitConfigTable>
    {
        public VisitConfigModel(ModelParameters parameters) 
            : base(parameters)
        {
        }

        /// <summary>
        /// Builds an empty model in Insert mode; being private, it can only be reached from inside
        /// the class or by reflection.
        /// </summary>
        private VisitConfigModel()
            : base(new ModelParameters { Mode = ModelCreationMode.Insert })
        {
        }

        /// <summary>
        /// Newtonsoft.Json uses this constructor when deserializing. It starts the model in Raw
        /// mode with the server_id and id read from the JSON, and the other properties are filled
        /// in afterwards through their setters.
        /// </summary>
        [JsonConstructor]
        private VisitConfigModel([JsonProperty]ServerIdentifier server_id, [JsonProperty]RowIdentifier id)
            : base(new ModelParameters { Mode = ModelCreationMode.Raw, server_id = server_id, id = id })
        {
        }

        public ListDivisionClusterModel GetListDivisionCluster()
        {
            // GetRelated may return null or an empty sequence; both make this method return null.
            // When several records match, only the first is used.
            var ret = GetRelated<ListDivisionClusterModel>(visit_config_division_cluster_id);
            return ret?.FirstOrDefault();
        }

        public ListDivisionModel GetListDivision()
        {
            // Same rule as GetListDivisionCluster: null when there is nothing related, otherwise
            // the first record.
            var ret = GetRelated<ListDivisionModel>(visit_config_division_id);
            return ret?.FirstOrDefault();
        }

        public ListDivisionSubModel GetListDivisionSub()
        {
            // Same rule again, keyed by visit_config_division_sub_id.
            var ret = GetRelated<ListDivisionSubModel>(visit_config_division_sub_id);
            return ret?.FirstOrDefault();
        }

        [Column("visit_config_data")]
        [JsonProperty("visit_config_data")]
        public string visit_config_data
        {
            // The getter turns a stored null into an empty string, so readers never see null. The
            // setter stores the value as given.
            get { return this.GetPropertyValue<string>((PropertyNameHash)2177496142483811303L /* visit_config_data */) ?? string.Empty; }
            set { this.SetPropertyValue<string>((PropertyNameHash)2177496142483811303L /* visit_config_data */, value); }
        }

        [Column("visit_config_division_cluster_id")]
        [JsonProperty("visit_config_division_cluster_id")]
        public RowIdentifier visit_config_division_cluster_id
        {
            // Id columns are returned exactly as stored, with no fallback, unlike the string
            // columns.
            get { return this.GetPropertyValue<RowIdentifier>(unchecked((PropertyNameHash)(-5461141766569048392L)) /* visit_config_division_cluster_id */); }
            set { this.SetPropertyValue<RowIdentifier>(unchecked((PropertyNameHash)(-5461141766569048392L)) /* visit_config_division_cluster_id */, value); }

        }

        [Column("visit_config_division_id")]
        [JsonProperty("visit_config_division_id")]
        public RowIdentifier visit_config_division_id
        {
            get { return this.GetPropertyValue<RowIdentifier>(unchecked((PropertyNameHash)(-5766904634189542712L)) /* visit_config_division_id */); }
            set { this.SetPropertyValue<RowIdentifier>(unchecked((PropertyNameHash)(-5766904634189542712L)) /* visit_config_division_id */, value); }

        }

        [Column("visit_config_division_sub_id")]
        [JsonProperty("visit_config_division_sub_id")]
        public RowIdentifier visit_config_division_sub_id
        {
            get { return this.GetPropertyValue<RowIdentifier>(unchecked((PropertyNameHash)(-136240600000190898L)) /* visit_config_division_sub_id */); }
            set { this.SetPropertyValue<RowIdentifier>(unchecked((PropertyNameHash)(-136240600000190898L)) /* visit_config_division_sub_id */, value); }

        }

        [Column("visit_config_label")]
        [JsonProperty("visit_config_label")]
        public string visit_config_label
        {
            // An empty label is what makes both display names fall back to the id.
            get { return this.GetPropertyValue<string>(unchecked((PropertyNameHash)(-5489886881509873607L)) /* visit_config_label */) ?? string.Empty; }
            set { this.SetPropertyValue<string>(unchecked((PropertyNameHash)(-5489886881509873607L)) /* visit_config_label */, value); }
        }

        [Column("visit_config_type")]
        [JsonProperty("visit_config_type")]
        public string visit_config_type
        {
            get { return this.GetPropertyValue<string>(unchecked((PropertyNameHash)(-8713663867030301673L)) /* visit_config_type */) ?? string.Empty; }
            set { this.SetPropertyValue<string>(unchecked((PropertyNameHash)(-8713663867030301673L)) /* visit_config_type */, value); }

        }

        [JsonIgnore]
        public VisitConfigData Data
        {
            // The JSON is parsed again on every read, so edits made to the returned object are not
            // stored unless visit_config_data is set. If parsing yields null, a new default
            // VisitConfigData is returned instead.
            get { return (this.visit_config_data ?? "{}").FromJson<VisitConfigData>() ?? new VisitConfigData(); }
        }

        protected override string _getDisplayNameLong()
        {
            // Example: with an empty label and id 42, the result is the translation of
            // "#visit_config " (trailing space included in the key) followed by "42".
            return string.IsNullOrEmpty(visit_config_label) ? "#visit_config ".Translate() + this.id.ToString() : visit_config_label;
        }

        protected override string _getDisplayNameShort()
        {
            // Uses the same rule as the long name, so both forms always match.
            return string.IsNullOrEmpty(visit_config_label) ? "#visit_config ".Translate() + this.id.ToString() : visit_config_label;
        }
    }

    /// <summary>
    /// Each AddMapping call pairs a column name with its CLR type; the list matches the Column
    /// attributes on VisitConfigModel one to one.
    /// </summary>
    public sealed class VisitConfigTable : Table
    {
        public VisitConfigTable()
            : base("visit_config", typeof(VisitConfigModel))
        {
            base.AddMapping("visit_config_data", typeof(string));
            base.AddMapping("visit_config_division_cluster_id", typeof(RowIdentifier));
            base.AddMapping("visit_config_division_id", typeof(RowIdentifier));
            base.AddMapping("visit_config_division_sub_id", typeof(RowIdentifier));
            base.AddMapping("visit_config_label", typeof(string));
            base.AddMapping("visit_config_type", typeof(string));
        }
    }
}
