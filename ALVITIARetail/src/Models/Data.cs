/*
 * Declares the column layout and typed row objects for a set of database tables. Each Table
 * subclass passes its table name and model type to the base constructor, then registers columns
 * with AddMapping by column name and .NET type. Each model is tied back to its table through
 * Model<TTable> and a Table attribute carrying the same name string. The model exposes columns as
 * properties that go through GetPropertyValue and SetPropertyValue, keyed by a fixed
 * PropertyNameHash constant. Several models override the display-name methods to pick a
 * language-dependent title, or a translated placeholder when no title is set.
 */
using ALVITIA.DatabaseSchema;
using ALVITIA.DatabaseSchema.Querying;
using ALVITIA.Standard;
using ALVITIA.Standard.Attributes;
using ALVITIA.Standard.Data.DataSource;
using static ALVITIA.Standard.Settings;
using Newtonsoft.Json;

namespace ALVITIA.Models
{
    /// <summary>
    /// Column map for the "inquiry" table, bound to InquiryModel through the base constructor.
    /// Foreign-key style columns use RowIdentifier, dates use UnixTimestamp, and flags and counters
    /// use uint. Several date-like columns (inquiry_desired_date, inquiry_targetdate) are plain
    /// strings, while inquiry_targetdate2 is a UnixTimestamp, so the two target-date columns cannot
    /// be swapped without changing the type.
    /// </summary>
    public sealed class InquiryTable : Table
    {
        // Public

        public InquiryTable() : base("inquiry", typeof(InquiryModel))
        {
            // In this table only devision_id, inquiry_status, shop_id and ticket_ce_id pass true
            // as the third AddMapping argument. Keep that flag attached to the same column names
            // when editing, since AddMapping receives it per column.
            this.AddMapping("devision_id", typeof(RowIdentifier), true);
            this.AddMapping("inquiry_action", typeof(string));
            this.AddMapping("inquiry_assigned_to", typeof(string));
            this.AddMapping("inquiry_budget", typeof(string));
            this.AddMapping("inquiry_check", typeof(uint));
            this.AddMapping("inquiry_check_date", typeof(UnixTimestamp));
            this.AddMapping("inquiry_check_user_id", typeof(RowIdentifier));
            this.AddMapping("inquiry_comment", typeof(string));
            this.AddMapping("inquiry_comment_customer", typeof(string));
            this.AddMapping("inquiry_comment_dfd", typeof(string));
            // The two cost columns are the only nullable mappings here (double?), so a row can
            // hold no cost at all rather than zero.
            this.AddMapping("inquiry_costs", typeof(double?));
            this.AddMapping("inquiry_costs_external", typeof(double?));
            this.AddMapping("inquiry_date_created", typeof(UnixTimestamp));
            this.AddMapping("inquiry_date_finished", typeof(UnixTimestamp));
            this.AddMapping("inquiry_delivery_addr_city", typeof(string));
            this.AddMapping("inquiry_delivery_addr_country_id", typeof(RowIdentifier));
            this.AddMapping("inquiry_delivery_addr_country_state_id", typeof(RowIdentifier));
            this.AddMapping("inquiry_delivery_addr_street", typeof(string));
            this.AddMapping("inquiry_delivery_addr_street2", typeof(string));
            this.AddMapping("inquiry_delivery_addr_zip", typeof(string));
            this.AddMapping("inquiry_delivery_name", typeof(string));
            this.AddMapping("inquiry_delivery_name_more", typeof(string));
            this.AddMapping("inquiry_delivery_user_address_id", typeof(RowIdentifier));
            this.AddMapping("inquiry_desired_date", typeof(string));
            this.AddMapping("inquiry_dfd_order_id", typeof(string));
            this.AddMapping("inquiry_duration", typeof(uint));
            this.AddMapping("inquiry_extrabilling", typeof(string));
            this.AddMapping("inquiry_is_finished", typeof(uint));
            this.AddMapping("inquiry_is_print", typeof(uint));
            this.AddMapping("inquiry_material_required", typeof(string));
            this.AddMapping("inquiry_provider", typeof(string));
            this.AddMapping("inquiry_request_from", typeof(string));
            this.AddMapping("inquiry_review_dfd", typeof(string));
            // Second of the four columns flagged with true in this table; it is a string column,
            // not an identifier.
            this.AddMapping("inquiry_status", typeof(string), true);
            this.AddMapping("inquiry_targetdate", typeof(string));
            this.AddMapping("inquiry_targetdate2", typeof(UnixTimestamp));
            this.AddMapping("inquiry_type", typeof(string));
            this.AddMapping("operation_id", typeof(RowIdentifier));
            this.AddMapping("postool_id", typeof(RowIdentifier));
            this.AddMapping("product_id", typeof(RowIdentifier));
            this.AddMapping("salesforce_user_id", typeof(RowIdentifier));
            this.AddMapping("shop_id", typeof(RowIdentifier), true);
            this.AddMapping("ticket_ce_id", typeof(RowIdentifier), true);
            this.AddMapping("type_postool_id", typeof(RowIdentifier));
            this.AddMapping("type_postool_layout_id", typeof(RowIdentifier));
            this.AddMapping("type_product_id", typeof(RowIdentifier));
            // The numbered type_product_id columns are registered in string order (10, 11, 12
            // before 2), not numeric order. Each is a separate RowIdentifier column, so adding one
            // means a new AddMapping line with the exact suffix.
            this.AddMapping("type_product_id_10", typeof(RowIdentifier));
            this.AddMapping("type_product_id_11", typeof(RowIdentifier));
            this.AddMapping("type_product_id_12", typeof(RowIdentifier));
            this.AddMapping("type_product_id_2", typeof(RowIdentifier));
            this.AddMapping("type_product_id_3", typeof(RowIdentifier));
            this.AddMapping("type_product_id_4", typeof(RowIdentifier));
            this.AddMapping("type_product_id_5", typeof(RowIdentifier));
            this.AddMapping("type_product_id_6", typeof(RowIdentifier));
            this.AddMapping("type_product_id_7", typeof(RowIdentifier));
            this.AddMapping("type_product_id_8", typeof(RowIdentifier));
            this.AddMapping("type_product_id_9", typeof(RowIdentifier));
            this.AddMapping("user_id", typeof(RowIdentifier));
        }
    }

    /// <summary>
    /// Column map for the "list" table, bound to ListModel. A row is a key/name pair plus one
    /// string value per language code column, list_value_XX.
    /// </summary>
    public sealed class ListTable : Table
    {
        public ListTable() : base("list", typeof(ListModel))
        {
            // list_key is a plain mapping, while list_name at the next line is the only column in
            // this table that passes true.
            this.AddMapping("list_key", typeof(string));
            this.AddMapping("list_name", typeof(string), true);
            // Language columns use upper-case two-letter suffixes. A new language needs its own
            // list_value_XX mapping here, because each language is a distinct column rather than a
            // row.
            this.AddMapping("list_value_BG", typeof(string));
            this.AddMapping("list_value_CZ", typeof(string));
            this.AddMapping("list_value_DE", typeof(string));
            this.AddMapping("list_value_EN", typeof(string));
            this.AddMapping("list_value_ES", typeof(string));
            this.AddMapping("list_value_ET", typeof(string));
            this.AddMapping("list_value_FR", typeof(string));
            this.AddMapping("list_value_HR", typeof(string));
            this.AddMapping("list_value_HU", typeof(string));
            this.AddMapping("list_value_IT", typeof(string));
            this.AddMapping("list_value_LT", typeof(string));
            this.AddMapping("list_value_LV", typeof(string));
            this.AddMapping("list_value_NL", typeof(string));
            this.AddMapping("list_value_PL", typeof(string));
            this.AddMapping("list_value_PT", typeof(string));
            this.AddMapping("list_value_RO", typeof(string));
            this.AddMapping("list_value_SK", typeof(string));
        }

    }

    /// <summary>
    /// Typed row for "list_account". The Table attribute name, the Model&lt;ListAccountTable&gt;
    /// argument and the ListAccountTable base-constructor string all name the same table and must
    /// stay identical.
    /// </summary>
    [Table("list_account")]
    public class ListAccountModel : Model<ListAccountTable>
    {

        // Public

        [JsonConstructor]
        private ListAccountModel([JsonProperty] ServerIdentifier server_id, [JsonProperty] RowIdentifier id) : base(new ModelParameters { server_id = server_id, id = id, Mode = ModelCreationMode.ReadonlyClean }) { }

        /// <summary>
        /// Public constructor used when the caller supplies the full ModelParameters (mode, server
        /// and row identity); it forwards them unchanged.
        /// </summary>
        public ListAccountModel(ModelParameters parameters) : base(parameters) { }

        /// <summary>
        /// Private parameterless constructor that builds the instance in ModelCreationMode.Empty,
        /// in contrast to the JSON constructor above, which fixes the mode to ReadonlyClean and
        /// takes only server_id and id from the payload.
        /// </summary>
        private ListAccountModel() : base(new ModelParameters { Mode = ModelCreationMode.Empty }) { }

        /// <summary>
        /// The JsonProperty name, the Column name and the ListAccountTable mapping all use
        /// "account_channel". Renaming one without the others breaks either JSON binding or the
        /// column mapping.
        /// </summary>
        [JsonProperty("account_channel"), Column("account_channel")]
        public string account_channel
        {
            get
            {
                // A stored null is turned into string.Empty, so callers never receive null from
                // this getter. Example: a row whose account_channel was never set reads as "", not
                // null.
                return this.GetPropertyValue<string>((PropertyNameHash)2764636284879500376L) ?? string.Empty;
            }
            set
            {
                // The setter stores the value as given, including null. The getter and setter must
                // use the same PropertyNameHash constant, or writes would land under a different
                // key than reads.
                this.SetPropertyValue<string>((PropertyNameHash)2764636284879500376L, value);
            }
        }

        [JsonProperty("account_cluster"), Column("account_cluster")]
        public string account_cluster
        {
            get
            {
                // Negative key constants are cast inside unchecked, while positive ones elsewhere
                // are cast directly. The same unchecked cast appears in the setter below and must
                // match it exactly.
                return this.GetPropertyValue<string>(unchecked((PropertyNameHash)(-8189192594013230841L))) ?? string.Empty;
            }
            set
            {
                this.SetPropertyValue<string>(unchecked((PropertyNameHash)(-8189192594013230841L)), value);
            }
        }

        [JsonProperty("account_detail_channel"), Column("account_detail_channel")]
        public string account_detail_channel
        {
            get
            {
                return this.GetPropertyValue<string>(unchecked((PropertyNameHash)(-5083671121346038762L))) ?? string.Empty;
            }
            set
            {
                this.SetPropertyValue<string>(unchecked((PropertyNameHash)(-5083671121346038762L)), value);
            }
        }

        /// <summary>
        /// Flag column typed uint. JSON reads and writes go through UnsignedIntConverter instead of
        /// the default number handling, and the table maps it as uint as well.
        /// </summary>
        [JsonProperty("account_is_active"), Column("account_is_active")]
        [JsonConverter(typeof(Standard.JsonConverters.UnsignedIntConverter))]
        public uint account_is_active
        {
            get
            {
                // Value types are returned directly with no fallback, unlike the string getters.
                // Whatever GetPropertyValue<uint> yields for an unset key is what callers see.
                return this.GetPropertyValue<uint>((PropertyNameHash)750311134062092940L);
            }
            set
            {
                this.SetPropertyValue<uint>((PropertyNameHash)750311134062092940L, value);
            }
        }

        [JsonProperty("account_name"), Column("account_name")]
        public string account_name
        {
            get
            {
                return this.GetPropertyValue<string>(unchecked((PropertyNameHash)(-5757971290200725744L))) ?? string.Empty;
            }
            set
            {
                this.SetPropertyValue<string>(unchecked((PropertyNameHash)(-5757971290200725744L)), value);
            }
        }
    }

    /// <summary>
    /// Column map for "list_account". It registers exactly the five columns that ListAccountModel
    /// exposes, with the same types (four strings and one uint).
    /// </summary>
    public sealed class ListAccountTable : Table
    {
        public ListAccountTable() : base("list_account", typeof(ListAccountModel))
        {
            this.AddMapping("account_channel", typeof(string));
            this.AddMapping("account_cluster", typeof(string));
            this.AddMapping("account_detail_channel", typeof(string));
            this.AddMapping("account_is_active", typeof(uint));
            this.AddMapping("account_name", typeof(string));
        }
    }

    /// <summary>
    /// Column map for "list_company", bound to ListCompanyModel. company_key carries the true flag
    /// and company_title does not.
    /// </summary>
    public sealed class ListCompanyTable : Table
    {
        public ListCompanyTable() : base("list_company", typeof(ListCompanyModel))
        {
            this.AddMapping("company_key", typeof(string), true);
            this.AddMapping("company_title", typeof(string));
        }
    }

    /// <summary>
    /// Typed row for "list_country" holding ISO codes and German and English titles. It derives a
    /// language-dependent country_title that also serves as its display name.
    /// </summary>
    [Table("list_country")]
    public sealed class ListCountryModel : Model<ListCountryTable>
    {

        // Public

        [JsonConstructor]
        private ListCountryModel([JsonProperty] ServerIdentifier server_id, [JsonProperty] RowIdentifier id) : base(new ModelParameters { server_id = server_id, id = id, Mode = ModelCreationMode.ReadonlyClean }) { }

        /// <summary>
        /// Forwards caller-built ModelParameters unchanged. The private constructors fix the mode
        /// to ReadonlyClean for JSON input or Empty for the parameterless case.
        /// </summary>
        public ListCountryModel(ModelParameters parameters) : base(parameters) { }

        private ListCountryModel() : base(new ModelParameters { Mode = ModelCreationMode.Empty }) { }

        /// <summary>
        /// The ISO code getters follow the same null-to-empty rule as the titles, so an unset code
        /// reads as "" and can be tested with string.IsNullOrEmpty.
        /// </summary>
        [JsonProperty("country_iso2"), Column("country_iso2")]
        public string country_iso2
        {
            get
            {
                return this.GetPropertyValue<string>((PropertyNameHash)7899216291480124639L) ?? string.Empty;
            }
            set
            {
                this.SetPropertyValue<string>((PropertyNameHash)7899216291480124639L, value);
            }
        }

        [JsonProperty("country_iso3"), Column("country_iso3")]
        public string country_iso3
        {
            get
            {
                return this.GetPropertyValue<string>((PropertyNameHash)3050780953632262062L) ?? string.Empty;
            }
            set
            {
                this.SetPropertyValue<string>((PropertyNameHash)3050780953632262062L, value);
            }
        }

        [JsonProperty("country_title_DE"), Column("country_title_DE")]
        public string country_title_DE
        {
            get
            {
                return this.GetPropertyValue<string>((PropertyNameHash)7677779294302650452L) ?? string.Empty;
            }
            set
            {
                this.SetPropertyValue<string>((PropertyNameHash)7677779294302650452L, value);
            }
        }

        [JsonProperty("country_title_EN"), Column("country_title_EN")]
        public string country_title_EN
        {
            get
            {
                return this.GetPropertyValue<string>(unchecked((PropertyNameHash)(-4653068488517802481L))) ?? string.Empty;
            }
            set
            {
                this.SetPropertyValue<string>(unchecked((PropertyNameHash)(-4653068488517802481L)), value);
            }
        }

        /// <summary>
        /// Long and short display names are the same here: both return country_title, so neither
        /// can be null or empty.
        /// </summary>
        protected override string _getDisplayNameLong()
        {
            return this.country_title;
        }

        /// <summary>
        /// Same result as the long form, so changing the title rule in country_title affects both
        /// display names at once.
        /// </summary>
        protected override string _getDisplayNameShort()
        {
            return this.country_title;
        }

        /// <summary>
        /// Computed, not a column: JsonIgnore keeps it out of JSON, and it has no Column attribute
        /// or table mapping, so it is never stored.
        /// </summary>
        [JsonIgnore]
        public string country_title
        {
            get
            {
                // The wrapper language is checked first, but only a non-empty matching title wins.
                // Example: language "DE" with an empty DE title and EN "Germany" skips this branch
                // and the EN-language branch, then returns "Germany" from the English fallback
                // below.
                if (this._wrapper.GetLanguage() == "DE" && !string.IsNullOrEmpty(this.country_title_DE))
                {
                    // A German title is returned only when the wrapper reports exactly "DE"; the
                    // comparison is ordinal and case-sensitive, so "de" does not match.
                    return this.country_title_DE;
                }
                else if (this._wrapper.GetLanguage() == "EN" && !string.IsNullOrEmpty(this.country_title_EN))
                {
                    // Reached when the language is "EN" and the English title is set; this gives
                    // the same result as the general English fallback below.
                    return this.country_title_EN;
                }
                else if (!string.IsNullOrEmpty(this.country_title_EN))
                {
                    // Fallback for any other language, such as "FR", or for a matching language
                    // with an empty title: English is preferred over German.
                    return this.country_title_EN;
                }
                else if (!string.IsNullOrEmpty(this.country_title_DE))
                {
                    // Last stored option, used only when the English title is empty and the German
                    // one is not, whatever the wrapper language.
                    return this.country_title_DE;
                }
                // Both titles are empty: return the translation of a fixed key instead of an empty
                // string. ListCountryStateModel uses this same key, so both models show the same
                // placeholder.
                return "#unknown list_county".Translate();
            }
        }

        // Overrides (IModel)

        public override void OnSaving()
        {
            base.OnSaving();
        }
    }

    public sealed class ListCountryTable : Table
    {
        public ListCountryTable() : base("list_country", typeof(ListCountryModel))
        {
            this.AddMapping("country_iso2", typeof(string));
            this.AddMapping("country_iso3", typeof(string));
            this.AddMapping("country_title_DE", typeof(string));
            this.AddMapping("country_title_EN", typeof(string));
        }
    }

    /// <summary>
    /// Typed row for "list_country_state" with German and English titles only. Its display and
    /// title rules mirror ListCountryModel branch for branch.
    /// </summary>
    [Table("list_country_state")]
    public sealed class ListCountryStateModel : Model<ListCountryStateTable>
    {

        // Public

        [JsonConstructor]
        private ListCountryStateModel([JsonProperty] ServerIdentifier server_id, [JsonProperty] RowIdentifier id) : base(new ModelParameters { server_id = server_id, id = id, Mode = ModelCreationMode.ReadonlyClean }) { }

        public ListCountryStateModel(ModelParameters parameters) : base(parameters) { }

        private ListCountryStateModel() : base(new ModelParameters { Mode = ModelCreationMode.Empty }) { }

        [JsonProperty("country_state_title_DE"), Column("country_state_title_DE")]
        public string country_state_title_DE
        {
            get
            {
                return this.GetPropertyValue<string>(unchecked((PropertyNameHash)(-3233421787949888581L))) ?? string.Empty;
            }
            set
            {
                this.SetPropertyValue<string>(unchecked((PropertyNameHash)(-3233421787949888581L)), value);
            }
        }

        [JsonProperty("country_state_title_EN"), Column("country_state_title_EN")]
        public string country_state_title_EN
        {
            get
            {
                return this.GetPropertyValue<string>((PropertyNameHash)2661553786654152143L) ?? string.Empty;
            }
            set
            {
                this.SetPropertyValue<string>((PropertyNameHash)2661553786654152143L, value);
            }
        }

        // Overrides (Model)

        protected override string _getDisplayNameLong()
        {
            return this.country_state_title;
        }

        protected override string _getDisplayNameShort()
        {
            return this.country_state_title;
        }

        /// <summary>
        /// Computed title using the same order as country_title: the matching-language title if it
        /// is non-empty, then English, then German, then a translated placeholder. It is excluded
        /// from JSON and has no column.
        /// </summary>
        [JsonIgnore]
        public string country_state_title
        {
            get
            {
                // Example: language "EN", English title empty, German "Bayern". This branch and
                // the next fail, the English fallback fails, and the German fallback returns
                // "Bayern".
                if (this._wrapper.GetLanguage() == "DE" && !string.IsNullOrEmpty(this.country_state_title_DE))
                {
                    return this.country_state_title_DE;
                }
                else if (this._wrapper.GetLanguage() == "EN" && !string.IsNullOrEmpty(this.country_state_title_EN))
                {
                    return this.country_state_title_EN;
                }
                else if (!string.IsNullOrEmpty(this.country_state_title_EN))
                {
                    return this.country_state_title_EN;
                }
                else if (!string.IsNullOrEmpty(this.country_state_title_DE))
                {
                    return this.country_state_title_DE;
                }
                // Uses the same placeholder key as ListCountryModel rather than a key of its own,
                // so translating it changes the text for both models.
                return "#unknown list_county".Translate();
            }
        }

        // Overrides (IModel)

        public override void OnSaving()
        {
            base.OnSaving();
        }
    }

    /// <summary>
    /// Column map for "list_country_state", registering only the two title columns that the model
    /// exposes.
    /// </summary>
    public sealed class ListCountryStateTable : Table
    {
        public ListCountryStateTable() : base("list_country_state", typeof(ListCountryStateModel))
        {
            this.AddMapping("country_state_title_DE", typeof(string));
            this.AddMapping("country_state_title_EN", typeof(string));
        }
    }

    /// <summary>
    /// Column map for "list_division", bound to ListDivisionModel. division_key is the only column
    /// flagged with true.
    /// </summary>
    public sealed class ListDivisionTable : Table
    {
        public ListDivisionTable() : base("list_division", typeof(ListDivisionModel))
        {
            this.AddMapping("division_cluster", typeof(string));
            this.AddMapping("division_division_cluster_id", typeof(RowIdentifier));
            // Third argument true, like the key columns of the cluster and sub tables below.
            this.AddMapping("division_key", typeof(string), true);
            this.AddMapping("division_title", typeof(string));
        }
    }

    /// <summary>
    /// Column map for "list_division_cluster": a flagged key column and a title.
    /// </summary>
    public sealed class ListDivisionClusterTable : Table
    {
        public ListDivisionClusterTable() : base("list_division_cluster", typeof(ListDivisionClusterModel))
        {
            this.AddMapping("division_cluster_key", typeof(string), true);
            this.AddMapping("division_cluster_title", typeof(string));
        }
    }

    /// <summary>
    /// Column map for "list_division_sub". Besides key and title it holds a RowIdentifier column
    /// and a string file GUID column. The key is the only flagged column.
    /// </summary>
    public sealed class ListDivisionSubTable : Table
    {
        public ListDivisionSubTable() : base("list_division_sub", typeof(ListDivisionSubModel))
        {
            this.AddMapping("division_sub_division_id", typeof(RowIdentifier));
            this.AddMapping("division_sub_file_guid", typeof(string));
            this.AddMapping("division_sub_key", typeof(string), true);
            this.AddMapping("division_sub_title", typeof(string));
        }
    }

    /// <summary>
    /// Typed row for "list_type_competitor": a title plus a file GUID stored as a string. Its
    /// display names fall back to a translated placeholder when the title is empty.
    /// </summary>
    [Table("list_type_competitor")]
    public sealed class ListTypeCompetitorModel : Model<ListTypeCompetitorTable>
    {

        // Public

        [JsonConstructor]
        private ListTypeCompetitorModel([JsonProperty] ServerIdentifier server_id, [JsonProperty] RowIdentifier id) : base(new ModelParameters { server_id = server_id, id = id, Mode = ModelCreationMode.ReadonlyClean }) { }

        public ListTypeCompetitorModel(ModelParameters parameters) : base(parameters) { }

        private ListTypeCompetitorModel() : base(new ModelParameters { Mode = ModelCreationMode.Empty }) { }

        /// <summary>
        /// The GUID is mapped as a plain string in both the model and the table, so no GUID format
        /// is checked at this layer.
        /// </summary>
        [JsonProperty("type_competitor_file_guid"), Column("type_competitor_file_guid")]
        public string type_competitor_file_guid
        {
            get
            {
                return this.GetPropertyValue<string>((PropertyNameHash)261073582380664730L) ?? string.Empty;
            }
            set
            {
                this.SetPropertyValue<string>((PropertyNameHash)261073582380664730L, value);
            }
        }

        [JsonProperty("type_competitor_title"), Column("type_competitor_title")]
        public string type_competitor_title
        {
            get
            {
                return this.GetPropertyValue<string>((PropertyNameHash)8231461137929773698L) ?? string.Empty;
            }
            set
            {
                this.SetPropertyValue<string>((PropertyNameHash)8231461137929773698L, value);
            }
        }

        // Overrides (Model)

        protected override string _getDisplayNameLong()
        {
            // The title getter already turns null into "", so NullIfEmpty is what lets an empty
            // title reach the ?? fallback. Example: title "" gives the translated "#unknown
            // competitor" key, and title "X" gives "X".
            return this.type_competitor_title.NullIfEmpty() ?? "#unknown competitor".Translate();
        }

        protected override string _getDisplayNameShort()
        {
            // Identical to the long form; keep the two in step if the fallback key changes.
            return this.type_competitor_title.NullIfEmpty() ?? "#unknown competitor".Translate();
        }
    }

    /// <summary>
    /// Column map for "list_type_competitor", matching the model's two string properties.
    /// </summary>
    public sealed class ListTypeCompetitorTable : Table
    {
        public ListTypeCompetitorTable() : base("list_type_competitor", typeof(ListTypeCompetitorModel))
        {
            this.AddMapping("type_competitor_file_guid", typeof(string));
            this.AddMapping("type_competitor_title", typeof(string));
        }
    }

    /// <summary>
    /// Typed row for "list_type_competitor_popmaterial", laid out like the competitor model with a
    /// GUID string and a title. It has its own placeholder key for a missing title.
    /// </summary>
    [Table("list_type_competitor_popmaterial")]
    public sealed class ListTypeCompetitorPopmaterialModel : Model<ListTypeCompetitorPopmaterialTable>
    {

        // Public

        [JsonConstructor]
        private ListTypeCompetitorPopmaterialModel([JsonProperty] ServerIdentifier server_id, [JsonProperty] RowIdentifier id) : base(new ModelParameters { server_id = server_id, id = id, Mode = ModelCreationMode.ReadonlyClean }) { }

        public ListTypeCompetitorPopmaterialModel(ModelParameters parameters) : base(parameters) { }

        private ListTypeCompetitorPopmaterialModel() : base(new ModelParameters { Mode = ModelCreationMode.Empty }) { }

        [JsonProperty("type_competitor_popmaterial_file_guid"), Column("type_competitor_popmaterial_file_guid")]
        public string type_competitor_popmaterial_file_guid
        {
            get
            {
                return this.GetPropertyValue<string>(unchecked((PropertyNameHash)(-322397314775825886L))) ?? string.Empty;
            }
            set
            {
                this.SetPropertyValue<string>(unchecked((PropertyNameHash)(-322397314775825886L)), value);
            }
        }

        [JsonProperty("type_competitor_popmaterial_title"), Column("type_competitor_popmaterial_title")]
        public string type_competitor_popmaterial_title
        {
            get
            {
                return this.GetPropertyValue<string>((PropertyNameHash)9201332555175941872L) ?? string.Empty;
            }
            set
            {
                this.SetPropertyValue<string>((PropertyNameHash)9201332555175941872L, value);
            }
        }

        // Overrides (Model)

        protected override string _getDisplayNameLong()
        {
            // An empty or unset title yields the translated "#unknown competitor_popmaterial" key;
            // any non-empty title is returned as stored.
            return this.type_competitor_popmaterial_title.NullIfEmpty() ?? "#unknown competitor_popmaterial".Translate();
        }

        protected override string _getDisplayNameShort()
        {
            return this.type_competitor_popmaterial_title.NullIfEmpty() ?? "#unknown competitor_popmaterial".Translate();
        }
    }

    /// <summary>
    /// Column map for "list_type_competitor_popmaterial"; the names match the model's Column and
    /// JsonProperty attributes.
    /// </summary>
    public sealed class ListTypeCompetitorPopmaterialTable : Table
    {
        public ListTypeCompetitorPopmaterialTable() : base("list_type_competitor_popmaterial", typeof(ListTypeCompetitorPopmaterialModel))
        {
            this.AddMapping("type_competitor_popmaterial_file_guid", typeof(string));
            this.AddMapping("type_competitor_popmaterial_title", typeof(string));
        }
    }

    /// <summary>
    /// Typed row for "list_type_competitor_postool", laid out like the other competitor list models
    /// with a GUID string and a title.
    /// </summary>
    [Table("list_type_competitor_postool")]
    public sealed class ListTypeCompetitorPostoolModel : Model<ListTypeCompetitorPostoolTable>
    {

        // Public

        [JsonConstructor]
        private ListTypeCompetitorPostoolModel([JsonProperty] ServerIdentifier server_id, [JsonProperty] RowIdentifier id) : base(new ModelParameters { server_id = server_id, id = id, Mode = ModelCreationMode.ReadonlyClean }) { }

        public ListTypeCompetitorPostoolModel(ModelParameters parameters) : base(parameters) { }

        private ListTypeCompetitorPostoolModel() : base(new ModelParameters { Mode = ModelCreationMode.Empty }) { }

        [JsonProperty("type_competitor_postool_file_guid"), Column("type_competitor_postool_file_guid")]
        public string type_competitor_postool_file_guid
        {
            get
            {
                return this.GetPropertyValue<string>(unchecked((PropertyNameHash)(-1972511255049271692L))) ?? string.Empty;
            }
            set
            {
                this.SetPropertyValue<string>(unchecked((PropertyNameHash)(-1972511255049271692L)), value);
            }
        }

        [JsonProperty("type_competitor_postool_title"), Column("type_competitor_postool_title")]
        public string type_competitor_postool_title
        {
            get
            {
                return this.GetPropertyValue<string>(unchecked((PropertyNameHash)(-382610252729522782L))) ?? string.Empty;
            }
            set
            {
                this.SetPropertyValue<string>(unchecked((PropertyNameHash)(-382610252729522782L)), value);
            }
        }

        // Overrides (Model)

        protected override string _getDisplayNameLong()
        {
            // Falls back to the translated "#unknown competitor_postool" key when the title is
            // empty, so the display name is never blank.
            return this.type_competitor_postool_title.NullIfEmpty() ?? "#unknown competitor_postool".Translate();
        }

        protected override string _getDisplayNameShort()
        {
            return this.type_competitor_postool_title.NullIfEmpty() ?? "#unknown competitor_postool".Translate();
        }
    }

    /// <summary>
    /// Column map for "list_type_competitor_postool", matching the two string properties of its
    /// model.
    /// </summary>
    public sealed class ListTypeCompetitorPostoolTable : Table
    {
        public ListTypeCompetitorPostoolTable() : base("list_type_competitor_postool", typeof(ListTypeCompetitorPostoolModel))
        {
            this.AddMapping("type_competitor_postool_file_guid", typeof(string));
            this.AddMapping("type_competitor_postool_title", typeof(string));
        }
    }

    /// <summary>
    /// Typed row for "list_type_competitor_shelfzone". Unlike the other competitor models it has
    /// only a title column and no file GUID.
    /// </summary>
    [Table("list_type_competitor_shelfzone")]
    public sealed class ListTypeCompetitorShelfzoneModel : Model<ListTypeCompetitorShelfzoneTable>
    {

        // Public

        [JsonConstructor]
        private ListTypeCompetitorShelfzoneModel([JsonProperty] ServerIdentifier server_id, [JsonProperty] RowIdentifier id) : base(new ModelParameters { server_id = server_id, id = id, Mode = ModelCreationMode.ReadonlyClean }) { }

        public ListTypeCompetitorShelfzoneModel(ModelParameters parameters) : base(parameters) { }

        private ListTypeCompetitorShelfzoneModel() : base(new ModelParameters { Mode = ModelCreationMode.Empty }) { }

        /// <summary>
        /// The only stored column of this model. Its empty-string fallback in the getter feeds the
        /// placeholder logic of both display names below.
        /// </summary>
        [JsonProperty("type_competitor_shelfzone_title"), Column("type_competitor_shelfzone_title")]
        public string type_competitor_shelfzone_title
        {
            get
            {
                return this.GetPropertyValue<string>((PropertyNameHash)915953102534321997L) ?? string.Empty;
            }
            set
            {
                this.SetPropertyValue<string>((PropertyNameHash)915953102534321997L, value);
            }
        }

        // Overrides (Model)

        protected override string _getDisplayNameLong()
        {
            // Returns the stored title, or the translated "#unknown competitor_shelfzone" key when
            // the title is null or empty.
            return this.type_competitor_shelfzone_title.NullIfEmpty() ?? "#unknown competitor_shelfzone".Translate();
        }

        protected override string _getDisplayNameShort()
        {
            return this.type_competitor_shelfzone_title.NullIfEmpty() ?? "#unknown competitor_shelfzone".Translate();
        }
    }

    /// <summary>
    /// Column map for "list_type_competitor_shelfzone"; it registers just the title column.
    /// </summary>
    public sealed class ListTypeCompetitorShelfzoneTable : Table
    {
        public ListTypeCompetitorShelfzoneTable() : base("list_type_competitor_shelfzone", typeof(ListTypeCompetitorShelfzoneModel))
        {
            // A single plain mapping with no true flag, as for the other competitor tables.
            this.AddMapping("type_competitor_shelfzone_title", typeof(string));
        }
    }
}
