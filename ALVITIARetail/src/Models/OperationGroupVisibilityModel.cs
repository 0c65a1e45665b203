/*
 * Holds one operation_group_visibility row. It has unsigned values for who may edit, list, select
 * and see details of an operation group, plus a rule, an order, an importance and optional source
 * and target match strings. Load runs the base load, then copies these columns into plain
 * properties used for visibility matching: order and importance widen to long, and the division
 * and target ids pass through NullIfZero. Load also builds a parameter list of the id, rule, order
 * and importance, followed by every non-empty source or target column. GetParameters,
 * GetParameterAsString and ToString return that list, so they only carry data once Load has run.
 */
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using ALVITIA.DatabaseSchema;
using ALVITIA.Framework;
using ALVITIA.Standard;
using ALVITIA.Standard.Attributes;
using ALVITIA.Standard.JsonConverters;
using ALVITIA.Standard.Linq;
using Newtonsoft.Json;

namespace ALVITIA.Models
{
    #region Model
    /// <summary>
    /// The Column properties carry the stored row, while the untagged properties further down hold
    /// the values Load derives from them.
    /// </summary>
    [Table("operation_group_visibility")]
    public sealed class OperationGroupVisibilityModel : Model<OperationGroupVisibilityTable>, IVisibilityModelWithSourceUser
    {
        /// <summary>
        /// This is the normal construction path, with caller-supplied ModelParameters.
        /// </summary>
        public OperationGroupVisibilityModel(ModelParameters parameters) : base(parameters) { }

        /// <summary>
        /// Newtonsoft.Json uses this constructor when deserializing, starting from server_id and id
        /// in Migration mode; the other columns are set through their setters afterwards.
        /// </summary>
        [JsonConstructor]
        OperationGroupVisibilityModel([JsonProperty] ServerIdentifier server_id, [JsonProperty] RowIdentifier id) : base ( new ModelParameters { Mode = ModelCreationMode.Migration, server_id = server_id, id = id }) { }

        /// <summary>
        /// This private parameterless constructor uses ShallowLoad mode.
        /// </summary>
        private OperationGroupVisibilityModel() : base(new ModelParameters { Mode = ModelCreationMode.ShallowLoad }) { }

        /// <sub name="content">
        /// Wer darf die Operationsgruppe bearbeiten?
        /// </sub>
        [Column("operation_group_visibility_can_edit")]
        [JsonProperty("operation_group_visibility_can_edit")]
        [JsonConverter(typeof(UnsignedIntConverter))]
        public uint operation_group_visibility_can_edit
        {
            // Load copies none of the can_* values, so they are read only through their own
            // properties.
            get { return GetPropertyValue<uint>("operation_group_visibility_can_edit"); }
            set { SetPropertyValue("operation_group_visibility_can_edit", value); }
        }

        /// <sub name="content">
        /// Wer darf die Existenz der Operationsgruppe sehen?
        /// </sub>
        [Column("operation_group_visibility_can_enumerate")]
        [JsonProperty("operation_group_visibility_can_enumerate")]
        [JsonConverter(typeof(UnsignedIntConverter))]
        public uint operation_group_visibility_can_enumerate
        {
            get { return GetPropertyValue<uint>("operation_group_visibility_can_enumerate"); }
            set { SetPropertyValue("operation_group_visibility_can_enumerate", value); }
        }

        /// <sub name="content">
        /// Wer darf die Operationsgruppe auswählen?
        /// </sub>
        [Column("operation_group_visibility_can_see")]
        [JsonProperty("operation_group_visibility_can_see")]
        [JsonConverter(typeof(UnsignedIntConverter))]
        public uint operation_group_visibility_can_see
        {
            get { return GetPropertyValue<uint>("operation_group_visibility_can_see"); }
            set { SetPropertyValue("operation_group_visibility_can_see", value); }
        }

        /// <sub name="content">
        /// Wer darf die Daten der Operationsgruppe sehen?
        /// </sub>
        [Column("operation_group_visibility_can_see_detail")]
        [JsonProperty("operation_group_visibility_can_see_detail")]
        [JsonConverter(typeof(UnsignedIntConverter))]
        public uint operation_group_visibility_can_see_detail
        {
            get { return GetPropertyValue<uint>("operation_group_visibility_can_see_detail"); }
            set { SetPropertyValue("operation_group_visibility_can_see_detail", value); }
        }

        /// <sub name="content">
        /// Ist das Wichtig?
        /// </sub>
        [Column("operation_group_visibility_importance")]
        [JsonProperty("operation_group_visibility_importance")]
        [JsonConverter(typeof(UnsignedIntConverter))]
        public uint operation_group_visibility_importance
        {
            // Load widens this uint into the long importance property, so every stored value fits.
            get { return GetPropertyValue<uint>("operation_group_visibility_importance"); }
            set { SetPropertyValue("operation_group_visibility_importance", value); }
        }

        /// <sub name="content">
        /// Globales Ranking
        /// </sub>
        [Column("operation_group_visibility_order")]
        [JsonProperty("operation_group_visibility_order")]
        [JsonConverter(typeof(UnsignedIntConverter))]
        public uint operation_group_visibility_order
        {
            get { return GetPropertyValue<uint>("operation_group_visibility_order"); }
            set { SetPropertyValue("operation_group_visibility_order", value); }
        }

        /// <sub name="content">
        /// Regel
        /// </sub>
        [Column("operation_group_visibility_rule")]
        [JsonProperty("operation_group_visibility_rule")]
        public string operation_group_visibility_rule
        {
            // A null column reads as string.Empty. Load copies the value into rule and lists it in
            // the parameters even when it is empty.
            get { return GetPropertyValue<string>("operation_group_visibility_rule") ?? string.Empty; }
            set { SetPropertyValue("operation_group_visibility_rule", value); }
        }

        /// <sub name="content">
        /// Quellen-Division Id des Clusters muss übereinstimmen
        /// </sub>
        [Column("operation_group_visibility_source_division_cluster_id")]
        [JsonProperty("operation_group_visibility_source_division_cluster_id")]
        public string operation_group_visibility_source_division_cluster_id
        {
            // Load passes this through NullIfZero into source_division_cluster_id. The raw text
            // also enters the parameters when it is non-empty.
            get { return GetPropertyValue<string>("operation_group_visibility_source_division_cluster_id") ?? string.Empty; }
            set { SetPropertyValue("operation_group_visibility_source_division_cluster_id", value); }
        }

        /// <sub name="content">
        /// Quellen-Division Id muss übereinstimmen
        /// </sub>
        [Column("operation_group_visibility_source_division_id")]
        [JsonProperty("operation_group_visibility_source_division_id")]
        public string operation_group_visibility_source_division_id
        {
            get { return GetPropertyValue<string>("operation_group_visibility_source_division_id") ?? string.Empty; }
            set { SetPropertyValue("operation_group_visibility_source_division_id", value); }
        }

        /// <sub name="content">
        /// Quellen-Division Sub Id muss übereinstimmen
        /// </sub>
        [Column("operation_group_visibility_source_division_sub_id")]
        [JsonProperty("operation_group_visibility_source_division_sub_id")]
        public string operation_group_visibility_source_division_sub_id
        {
            get { return GetPropertyValue<string>("operation_group_visibility_source_division_sub_id") ?? string.Empty; }
            set { SetPropertyValue("operation_group_visibility_source_division_sub_id", value); }
        }

        /// <sub name="content">
        /// Quellen-Benutzer-Firma muss übereinstimmen
        /// </sub>
        [Column("operation_group_visibility_source_user_company")]
        [JsonProperty("operation_group_visibility_source_user_company")]
        public string operation_group_visibility_source_user_company
        {
            // Unlike the division and target ids, Load copies this into source_user_company
            // without a NullIfZero step.
            get { return GetPropertyValue<string>("operation_group_visibility_source_user_company") ?? string.Empty; }
            set { SetPropertyValue("operation_group_visibility_source_user_company", value); }
        }

        /// <sub name="content">
        /// Quellen-Benutzer-Rolle muss übereinstimmen
        /// </sub>
        [Column("operation_group_visibility_source_user_role")]
        [JsonProperty("operation_group_visibility_source_user_role")]
        public string operation_group_visibility_source_user_role
        {
            get { return GetPropertyValue<string>("operation_group_visibility_source_user_role") ?? string.Empty; }
            set { SetPropertyValue("operation_group_visibility_source_user_role", value); }
        }

        /// <sub name="content">
        /// Ziel-Operationsgruppen Id muss übereinstimmen
        /// </sub>
        [Column("operation_group_visibility_target_operation_group_id")]
        [JsonProperty("operation_group_visibility_target_operation_group_id")]
        public string operation_group_visibility_target_operation_group_id
        {
            get { return GetPropertyValue<string>("operation_group_visibility_target_operation_group_id") ?? string.Empty; }
            set { SetPropertyValue("operation_group_visibility_target_operation_group_id", value); }
        }

        /// <summary>
        /// Only Load sets these two fields. Before that, _parameters is a default ImmutableArray,
        /// which cannot be enumerated, and _parametersAsString is null.
        /// </summary>
        private ImmutableArray<(string, string)> _parameters;
        private string _parametersAsString;
        
        /// <summary>
        /// Returns null if Load has not run yet.
        /// </summary>
        public string GetParameterAsString()
        {
            return _parametersAsString;
        }

        public ImmutableArray<(string, string)> GetParameters()
        {
            return _parameters;
        }
        
        /// <summary>
        /// These plain properties have no Column attribute and no table mapping, so they are not
        /// stored; Load fills them from the columns.
        /// </summary>
        public string rule { get; set; }
        public long order { get; set; }
        public long importance { get; set; }
        public VisibilityValue source_user_company { get; set; }
        public VisibilityValue source_user_role { get; set; }
        /// <summary>
        /// No column backs source_user_name, so Load always sets it from string.Empty.
        /// </summary>
        public VisibilityValue source_user_name { get; set; }
        public VisibilityValue source_division_id { get; set; }
        public VisibilityValue source_division_cluster_id { get; set; }
        public VisibilityValue source_division_sub_id { get; set; }
        public VisibilityValue target_operation_group_id { get; set; }

        public override string ToString()
        {
            // Before Load the parameter string is null and interpolates as empty text, giving
            // "[OperationGroupVisibilityModel: ]".
            return $"[OperationGroupVisibilityModel: {GetParameterAsString()}]";
        }
                
        public override void Load()
        {
            // base.Load must run first so the column getters below return the loaded row values.
            base.Load();
            
            rule = operation_group_visibility_rule ?? string.Empty;
            order = operation_group_visibility_order;
            importance = operation_group_visibility_importance;
            // Only the three division ids and the target id pass through NullIfZero; company and
            // role are assigned as read. Each string converts to VisibilityValue on assignment.
            source_division_cluster_id = operation_group_visibility_source_division_cluster_id?.NullIfZero();
            source_division_id = operation_group_visibility_source_division_id?.NullIfZero();
            source_division_sub_id = operation_group_visibility_source_division_sub_id?.NullIfZero();
            source_user_company = operation_group_visibility_source_user_company;
            source_user_role = operation_group_visibility_source_user_role;
            source_user_name = string.Empty;
            target_operation_group_id = operation_group_visibility_target_operation_group_id?.NullIfZero();

            // The id, rule, order and importance entries lead the list in this order. They appear
            // even when rule is empty or order and importance are zero.
            var list = new List<(string, string)>
            {
                ("id", id.ToString()),
                ("rule", operation_group_visibility_rule),
                ("order", operation_group_visibility_order.ToString()),
                ("importance", operation_group_visibility_importance.ToString())
            };

            // Picks every column whose property name starts with either prefix: the three source
            // division columns, the two source user columns and the target operation group column.
            // Their order follows Table.Columns.Values.
            foreach (Column column in Table.Columns.Values.Where(c => c.PropertyName.StartsWithAny("operation_group_visibility_source_", "operation_group_visibility_target_")))
            {
                // Reads the raw value rather than the getter, so null is possible here. Null and
                // empty values alike are skipped, so unset match criteria never appear in the
                // parameters.
                var value = GetPropertyValue<string>(column.PropertyName);
                if (string.IsNullOrEmpty(value))
                {
                    continue;
                }

                // ReplaceStart is given the shared column prefix and an empty replacement to form
                // the key of each pair.
                var property = column.PropertyName.ReplaceStart("operation_group_visibility_", "");
                list.Add((property, value));
            }

            // Stored as an immutable array so callers of GetParameters cannot alter the list.
            _parameters = list.ToImmutableArray();
            
            // The same list, joined with ", ", becomes the text returned by GetParameterAsString
            // and shown by ToString.
            _parametersAsString = list.Join(", ");
        }
    }
    #endregion

    #region Schema
    /// <summary>
    /// Describes the operation_group_visibility table by registering each column name with its CLR
    /// type for OperationGroupVisibilityModel.
    /// </summary>
    public sealed class OperationGroupVisibilityTable : Table
    {
        public OperationGroupVisibilityTable() : base("operation_group_visibility", typeof(OperationGroupVisibilityModel))
        {
            AddMapping("operation_group_visibility_can_edit", typeof(uint));
            AddMapping("operation_group_visibility_can_enumerate", typeof(uint));
            AddMapping("operation_group_visibility_can_see", typeof(uint));
            AddMapping("operation_group_visibility_can_see_detail", typeof(uint));
            AddMapping("operation_group_visibility_importance", typeof(uint));
            AddMapping("operation_group_visibility_order", typeof(uint));
            AddMapping("operation_group_visibility_rule", typeof(string));
            // All source and target columns are strings, which lets Load read them in one loop
            // through GetPropertyValue<string>.
            AddMapping("operation_group_visibility_source_division_cluster_id", typeof(string));
            AddMapping("operation_group_visibility_source_division_id", typeof(string));
            AddMapping("operation_group_visibility_source_division_sub_id", typeof(string));
            AddMapping("operation_group_visibility_source_user_company", typeof(string));
            AddMapping("operation_group_visibility_source_user_role", typeof(string));
            AddMapping("operation_group_visibility_target_operation_group_id", typeof(string));
        }
    }
    #endregion
}
