/*
 * Represents one user_visibility rule row and turns its raw columns into working values.
 * Column-backed properties read and write through the base model's numeric-key slots. Load first
 * runs the base load. It then copies rule, order and importance into plain properties and copies
 * the source and target company, role and division columns into VisibilityValue properties.
 * Finally it builds a list of name-value parameters. That list and its joined text are cached in
 * two private fields, so GetParameters, GetParameterAsString and ToString only show data after
 * Load has run. Each later Load rebuilds the cache.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Newtonsoft.Json;
using ALVITIA.Standard;
using ALVITIA.Standard.Attributes;
using ALVITIA.DatabaseSchema;
using ALVITIA.Framework;
using System.Collections.Immutable;
using ALVITIA.Standard.JsonConverters;


namespace ALVITIA.Models
{
    // tbl_table = user_visibility

    [Table("user_visibility")]
    public sealed class UserVisibilityModel : Model<UserVisibilityTable>, IVisibilityModelWithSourceUser
    {
        /// <summary>
        /// Both caches are written only at the end of Load. Before the first Load, _parameters is a
        /// default ImmutableArray and _parametersAsString is null.
        /// </summary>
        private ImmutableArray<(string, string)> _parameters;
        private string _parametersAsString;

        /// <summary>
        /// Working copies set by Load. They are auto-properties with no Column attribute, so
        /// changing them does not alter the stored columns.
        /// </summary>
        public string rule { get; set; }
        /// <summary>
        /// Held as long, so the uint order and importance columns widen without loss. For example,
        /// an order of 4294967295 stays 4294967295.
        /// </summary>
        public long order { get; set; }
        public long importance { get; set; }
        /// <summary>
        /// Load fills the source and target values from the string columns. The source user name
        /// has no column behind it on this model.
        /// </summary>
        public VisibilityValue source_user_company { get; set; }
        public VisibilityValue source_user_role { get; set; }
        public VisibilityValue source_user_name { get; set; }
        public VisibilityValue source_division_id { get; set; }
        public VisibilityValue source_division_cluster_id { get; set; }
        public VisibilityValue source_division_sub_id { get; set; }
        public VisibilityValue target_user_company { get; set; }
        public VisibilityValue target_user_role { get; set; }
        public VisibilityValue target_division_id { get; set; }
        public VisibilityValue target_division_cluster_id { get; set; }
        public VisibilityValue target_division_sub_id { get; set; }

        /// <summary>
        /// Before Load this prints the class name with nothing after the colon, because
        /// interpolating a null string yields empty text.
        /// </summary>
        public override string ToString()
        {
            return ($"[{nameof(UserVisibilityModel)}: {this.GetParameterAsString()}]");
        }

        public string GetParameterAsString()
        {
            return (_parametersAsString);
        }

        /// <summary>
        /// Returns the cached array as it is. A caller that runs before Load gets a default array,
        /// which has IsDefault set and throws when enumerated.
        /// </summary>
        public ImmutableArray<(string, string)> GetParameters()
        {
            return (_parameters);
        }

        public override void Load()
        {
            // The base load runs first so that the column-backed properties read below hold the
            // row's values.
            base.Load();

            // The getter already turns null into an empty string, so rule is never null after
            // Load.
            this.rule = this.user_visibility_rule ?? String.Empty;
            this.order = this.user_visibility_order;
            this.importance = this.user_visibility_importance;

            // Division ids go through NullIfZero, while company and role values are copied as they
            // are. The string getters never return null, so the null-conditional call always
            // reaches NullIfZero.
            this.source_division_cluster_id = this.user_visibility_source_division_cluster_id?.NullIfZero();
            this.source_division_id = this.user_visibility_source_division_id?.NullIfZero();
            this.source_division_sub_id = this.user_visibility_source_division_sub_id?.NullIfZero();
            this.source_user_company = this.user_visibility_source_user_company;
            this.source_user_role = this.user_visibility_source_user_role;
            // This model declares no source user name column, so every Load resets the value to an
            // empty string.
            this.source_user_name = "";

            this.target_division_cluster_id = this.user_visibility_target_division_cluster_id?.NullIfZero();
            this.target_division_id = this.user_visibility_target_division_id?.NullIfZero();
            this.target_division_sub_id = this.user_visibility_target_division_sub_id?.NullIfZero();
            this.target_user_company = this.user_visibility_target_user_company;
            this.target_user_role = this.user_visibility_target_user_role;

            // The four fixed entries always come first and in this order, even when their values
            // are empty. For rule x, order 3 and importance 1, the entries after id are
            // ("rule","x"), ("order","3") and ("importance","1").
            List<(string, string)> prms = new List<(string, string)>()
                {
                    ("id", this.id.ToString()),
                    ("rule", this.user_visibility_rule),
                    ("order", this.user_visibility_order.ToString()),
                    ("importance", this.user_visibility_importance.ToString())
                };

            // Only columns whose property names start with user_visibility_source_ or
            // user_visibility_target_ are added. The can_ columns and the rule, order and
            // importance columns are left out of this scan. Entries appear in the order of the
            // table's Columns values.
            foreach (var col in this.Table.Columns.Values.Where(c => c.PropertyName.StartsWithAny("user_visibility_source_", "user_visibility_target_")))
            {
                // The value is read by property name, not through the typed getters that turn null
                // into an empty string. The check below therefore covers both null and empty
                // values.
                var prop = this.GetPropertyValue<string>(col.PropertyName);

                // Empty columns are skipped, so a rule that leaves a criterion blank has no entry
                // for it.
                if (!String.IsNullOrEmpty(prop))
                {
                    // ReplaceStart is called with user_visibility_ and an empty string to shorten
                    // the key. For example, user_visibility_target_user_role is meant to appear as
                    // target_user_role.
                    var prop_name = col.PropertyName.ReplaceStart("user_visibility_", "");
                    prms.Add((prop_name, prop));
                }
            }

            // Both caches are replaced from the same list in one step, so the array and the joined
            // text describe the same entries.
            _parameters = prms.ToImmutableArray();
            _parametersAsString = prms.Join(", ");
        }

        /// <summary>
        /// Used when a caller builds the model from ModelParameters. The private parameterless
        /// constructor below builds it in Default mode instead.
        /// </summary>
        public UserVisibilityModel (ModelParameters parameters) : base(parameters)
        { }

        private UserVisibilityModel () : base(new ModelParameters() { Mode = ModelCreationMode.Default })
        { }
        
        /// <summary>
        /// Json.NET deserializes through this constructor. It takes server_id and id from the JSON
        /// and creates the model in New mode, and Json.NET then sets the remaining properties.
        /// </summary>
        [JsonConstructor]
        private UserVisibilityModel (
            [JsonProperty] ServerIdentifier server_id,
            [JsonProperty] RowIdentifier id) : 
        base(new ModelParameters() { Mode = ModelCreationMode.New, server_id = server_id, id = id })
        { }

        /// <summary>user_visibility_can_contact_cellphone</summary>
        [Column("user_visibility_can_contact_cellphone")]
        [JsonProperty("user_visibility_can_contact_cellphone")]
        [JsonConverter(typeof(UnsignedIntConverter))]
        public uint user_visibility_can_contact_cellphone
        {
            // The can_ permission columns are uint values whose JSON form is handled by
            // UnsignedIntConverter. Unlike the string getters, their getters apply no fallback
            // value.
            get => this.GetPropertyValue<uint>(5258865271510236571);
            set => this.SetPropertyValue(5258865271510236571, value);
        }
        
        /// <summary>user_visibility_can_contact_email</summary>
        [Column("user_visibility_can_contact_email")]
        [JsonProperty("user_visibility_can_contact_email")]
        [JsonConverter(typeof(UnsignedIntConverter))]
        public uint user_visibility_can_contact_email
        {
            get => this.GetPropertyValue<uint>(4866071594222172709);
            set => this.SetPropertyValue(4866071594222172709, value);
        }
        
        /// <summary>user_visibility_can_contact_phone</summary>
        [Column("user_visibility_can_contact_phone")]
        [JsonProperty("user_visibility_can_contact_phone")]
        [JsonConverter(typeof(UnsignedIntConverter))]
        public uint user_visibility_can_contact_phone
        {
            get => this.GetPropertyValue<uint>(4933636977616743765);
            set => this.SetPropertyValue(4933636977616743765, value);
        }
        
        /// <summary>user_visibility_can_edit</summary>
        [Column("user_visibility_can_edit")]
        [JsonProperty("user_visibility_can_edit")]
        [JsonConverter(typeof(UnsignedIntConverter))]
        public uint user_visibility_can_edit
        {
            get => this.GetPropertyValue<uint>(4388465275919402020);
            set => this.SetPropertyValue(4388465275919402020, value);
        }
        
        /// <summary>user_visibility_can_enumerate</summary>
        [Column("user_visibility_can_enumerate")]
        [JsonProperty("user_visibility_can_enumerate")]
        [JsonConverter(typeof(UnsignedIntConverter))]
        public uint user_visibility_can_enumerate
        {
            get => this.GetPropertyValue<uint>(9068462018607962089);
            set => this.SetPropertyValue(9068462018607962089, value);
        }
        
        /// <summary>user_visibility_can_see_company</summary>
        [Column("user_visibility_can_see_company")]
        [JsonProperty("user_visibility_can_see_company")]
        [JsonConverter(typeof(UnsignedIntConverter))]
        public uint user_visibility_can_see_company
        {
            // Negative keys such as this one are ordinary long slot keys. The getter and the
            // setter of each property share one key.
            get => this.GetPropertyValue<uint>(-4701406078971939577);
            set => this.SetPropertyValue(-4701406078971939577, value);
        }
        
        /// <summary>user_visibility_can_see_details</summary>
        [Column("user_visibility_can_see_details")]
        [JsonProperty("user_visibility_can_see_details")]
        [JsonConverter(typeof(UnsignedIntConverter))]
        public uint user_visibility_can_see_details
        {
            get => this.GetPropertyValue<uint>(-7393045820049941479);
            set => this.SetPropertyValue(-7393045820049941479, value);
        }
        
        /// <summary>user_visibility_can_see_name</summary>
        [Column("user_visibility_can_see_name")]
        [JsonProperty("user_visibility_can_see_name")]
        [JsonConverter(typeof(UnsignedIntConverter))]
        public uint user_visibility_can_see_name
        {
            get => this.GetPropertyValue<uint>(2119486726141042246);
            set => this.SetPropertyValue(2119486726141042246, value);
        }
        
        /// <summary>user_visibility_can_see_team</summary>
        [Column("user_visibility_can_see_team")]
        [JsonProperty("user_visibility_can_see_team")]
        [JsonConverter(typeof(UnsignedIntConverter))]
        public uint user_visibility_can_see_team
        {
            get => this.GetPropertyValue<uint>(7459379664512227691);
            set => this.SetPropertyValue(7459379664512227691, value);
        }
        
        /// <summary>user_visibility_can_see_todo</summary>
        [Column("user_visibility_can_see_todo")]
        [JsonProperty("user_visibility_can_see_todo")]
        [JsonConverter(typeof(UnsignedIntConverter))]
        public uint user_visibility_can_see_todo
        {
            get => this.GetPropertyValue<uint>(2065850561739753209);
            set => this.SetPropertyValue(2065850561739753209, value);
        }
        
        /// <summary>user_visibility_importance</summary>
        [Column("user_visibility_importance")]
        [JsonProperty("user_visibility_importance")]
        [JsonConverter(typeof(UnsignedIntConverter))]
        public uint user_visibility_importance
        {
            // Load copies importance into the long importance property and into the fourth fixed
            // parameter entry.
            get => this.GetPropertyValue<uint>(-6040043443368750050);
            set => this.SetPropertyValue(-6040043443368750050, value);
        }
        
        /// <summary>user_visibility_order</summary>
        [Column("user_visibility_order")]
        [JsonProperty("user_visibility_order")]
        [JsonConverter(typeof(UnsignedIntConverter))]
        public uint user_visibility_order
        {
            // Load copies order into the long order property and into the third fixed parameter
            // entry.
            get => this.GetPropertyValue<uint>(2164052025484076049);
            set => this.SetPropertyValue(2164052025484076049, value);
        }
        
        /// <summary>user_visibility_rule</summary>
        [Column("user_visibility_rule")]
        [JsonProperty("user_visibility_rule")]

        public string user_visibility_rule
        {
            // A null stored value reads as an empty string. Load also puts the raw value into the
            // fixed parameter list, where it appears even when empty.
            get => this.GetPropertyValue<string>(8050640940554654541) ?? string.Empty;
            set => this.SetPropertyValue(8050640940554654541, value);
        }
        
        /// <summary>user_visibility_source_division_cluster_id</summary>
        [Column("user_visibility_source_division_cluster_id")]
        [JsonProperty("user_visibility_source_division_cluster_id")]

        public string user_visibility_source_division_cluster_id
        {
            // Each source and target column is also picked up by the prefix scan in Load whenever
            // its stored value is non-empty.
            get => this.GetPropertyValue<string>(-2892325512984226871) ?? string.Empty;
            set => this.SetPropertyValue(-2892325512984226871, value);
        }
        
        /// <summary>user_visibility_source_division_id</summary>
        [Column("user_visibility_source_division_id")]
        [JsonProperty("user_visibility_source_division_id")]

        public string user_visibility_source_division_id
        {
            get => this.GetPropertyValue<string>(173985188056564424) ?? string.Empty;
            set => this.SetPropertyValue(173985188056564424, value);
        }
        
        /// <summary>user_visibility_source_division_sub_id</summary>
        [Column("user_visibility_source_division_sub_id")]
        [JsonProperty("user_visibility_source_division_sub_id")]

        public string user_visibility_source_division_sub_id
        {
            get => this.GetPropertyValue<string>(-396887927229472213) ?? string.Empty;
            set => this.SetPropertyValue(-396887927229472213, value);
        }
        
        /// <summary>user_visibility_source_user_company</summary>
        [Column("user_visibility_source_user_company")]
        [JsonProperty("user_visibility_source_user_company")]

        public string user_visibility_source_user_company
        {
            // Company and role are copied into VisibilityValue unchanged, without the NullIfZero
            // step that the division ids go through.
            get => this.GetPropertyValue<string>(-8879044497081694734) ?? string.Empty;
            set => this.SetPropertyValue(-8879044497081694734, value);
        }
        
        /// <summary>user_visibility_source_user_role</summary>
        [Column("user_visibility_source_user_role")]
        [JsonProperty("user_visibility_source_user_role")]

        public string user_visibility_source_user_role
        {
            get => this.GetPropertyValue<string>(386018970115096569) ?? string.Empty;
            set => this.SetPropertyValue(386018970115096569, value);
        }
        
        /// <summary>user_visibility_target_division_cluster_id</summary>
        [Column("user_visibility_target_division_cluster_id")]
        [JsonProperty("user_visibility_target_division_cluster_id")]

        public string user_visibility_target_division_cluster_id
        {
            // The target columns mirror the source ones except that there is no user name. Load
            // fills target_division_cluster_id from this column.
            get => this.GetPropertyValue<string>(4876948731512908793) ?? string.Empty;
            set => this.SetPropertyValue(4876948731512908793, value);
        }
        
        /// <summary>user_visibility_target_division_id</summary>
        [Column("user_visibility_target_division_id")]
        [JsonProperty("user_visibility_target_division_id")]

        public string user_visibility_target_division_id
        {
            get => this.GetPropertyValue<string>(4462586609452936892) ?? string.Empty;
            set => this.SetPropertyValue(4462586609452936892, value);
        }
        
        /// <summary>user_visibility_target_division_sub_id</summary>
        [Column("user_visibility_target_division_sub_id")]
        [JsonProperty("user_visibility_target_division_sub_id")]

        public string user_visibility_target_division_sub_id
        {
            get => this.GetPropertyValue<string>(-4444878524694731226) ?? string.Empty;
            set => this.SetPropertyValue(-4444878524694731226, value);
        }
        
        /// <summary>user_visibility_target_user_company</summary>
        [Column("user_visibility_target_user_company")]
        [JsonProperty("user_visibility_target_user_company")]

        public string user_visibility_target_user_company
        {
            get => this.GetPropertyValue<string>(6642567579816948361) ?? string.Empty;
            set => this.SetPropertyValue(6642567579816948361, value);
        }
        
        /// <summary>user_visibility_target_user_role</summary>
        [Column("user_visibility_target_user_role")]
        [JsonProperty("user_visibility_target_user_role")]

        public string user_visibility_target_user_role
        {
            // The last target column. Like the others, it is listed in GetParameters only when its
            // stored value is non-empty.
            get => this.GetPropertyValue<string>(2299688699789779736) ?? string.Empty;
            set => this.SetPropertyValue(2299688699789779736, value);
        }
    }
}
