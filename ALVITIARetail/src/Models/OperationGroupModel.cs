/*
 * Maps one operation_group row to a model object. Each column-backed property reads and writes
 * through the base class's name-keyed GetPropertyValue and SetPropertyValue, and
 * OperationGroupTable registers the same column names and types with AddMapping. Two columns hold
 * row identifiers into list_division and tourplanner_plan, which GetListDivision and
 * GetTourplannerPlan resolve through GetRelated. After the base Load, each unset app date falls
 * back to the matching plain date. GetTitle builds a display text from the group and name columns.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ALVITIA.DatabaseSchema;
using ALVITIA.Standard.Attributes;
using ALVITIA.Standard.JsonConverters;
using ALVITIA.Standard;
using ALVITIA.Standard.Linq;

namespace ALVITIA.Models
{
    #region Model
    /// <summary>
    /// Every property passes its own column name as a string literal. Renaming a column therefore
    /// means changing the Column attribute, the JsonProperty name, both literals and the
    /// OperationGroupTable mapping together.
    /// </summary>
    [Table("operation_group")]
    public sealed class OperationGroupModel : Model<OperationGroupTable>
    {
        /// <summary>
        /// This is the normal construction path: the caller supplies the ModelParameters, including
        /// the creation mode.
        /// </summary>
        public OperationGroupModel(ModelParameters parameters) : base(parameters) { }

        /// <summary>
        /// Newtonsoft.Json uses this constructor when deserializing, passing only server_id and id
        /// in Migration mode. It then fills the remaining columns through the JsonProperty setters.
        /// </summary>
        [JsonConstructor]
        OperationGroupModel([JsonProperty] ServerIdentifier server_id, [JsonProperty] RowIdentifier id) : base ( new ModelParameters { Mode = ModelCreationMode.Migration, server_id = server_id, id = id }) { }

        /// <summary>
        /// This parameterless constructor uses ShallowLoad mode; being private, it is reachable
        /// only from inside the class or by reflection.
        /// </summary>
        private OperationGroupModel() : base(new ModelParameters { Mode = ModelCreationMode.ShallowLoad }) { }

        public ListDivisionModel GetListDivision()
        {
            // GetRelated is given the stored division row identifier, and its result may be null
            // or a list.
            IReadOnlyList<ListDivisionModel> result = GetRelated<ListDivisionModel>(operation_group_division_id);
            // Returns null both when GetRelated returns null and when the list is empty, so
            // callers must check for null; only the first entry is ever used.
            return result?.FirstOrDefault();
        }

        public TourplannerPlanModel GetTourplannerPlan()
        {
            // This follows the same pattern as GetListDivision, using the stored tour plan row
            // identifier.
            IReadOnlyList<TourplannerPlanModel> result = GetRelated<TourplannerPlanModel>(operation_group_tourplanner_plan_id);
            // Null for a missing list or an empty one; any further matches are ignored.
            return result?.FirstOrDefault();
        }

        /// <sub name="content">
        /// ISO 8601 Date (App)
        /// </sub>
        [Column("operation_group_app_date_end")]
        [JsonProperty("operation_group_app_date_end")]
        [JsonConverter(typeof(UnixTimestampWrittenOutConverter))]
        public UnixTimestamp operation_group_app_date_end
        {
            // Load may overwrite this value with operation_group_date_end when IsNull reports it
            // as unset.
            get { return GetPropertyValue<UnixTimestamp>("operation_group_app_date_end"); }
            set { SetPropertyValue("operation_group_app_date_end", value); }
        }

        /// <sub name="content">
        /// ISO 8601 Date (App)
        /// </sub>
        [Column("operation_group_app_date_start")]
        [JsonProperty("operation_group_app_date_start")]
        [JsonConverter(typeof(UnixTimestampWrittenOutConverter))]
        public UnixTimestamp operation_group_app_date_start
        {
            // Load may overwrite this value with operation_group_date_start when IsNull reports it
            // as unset.
            get { return GetPropertyValue<UnixTimestamp>("operation_group_app_date_start"); }
            set { SetPropertyValue("operation_group_app_date_start", value); }
        }

        /// <sub name="content">
        /// ISO 8601 Date
        /// </sub>
        [Column("operation_group_date_end")]
        [JsonProperty("operation_group_date_end")]
        [JsonConverter(typeof(UnixTimestampWrittenOutConverter))]
        public UnixTimestamp operation_group_date_end
        {
            get { return GetPropertyValue<UnixTimestamp>("operation_group_date_end"); }
            set { SetPropertyValue("operation_group_date_end", value); }
        }

        /// <sub name="content">
        /// ISO 8601 Date
        /// </sub>
        [Column("operation_group_date_start")]
        [JsonProperty("operation_group_date_start")]
        [JsonConverter(typeof(UnixTimestampWrittenOutConverter))]
        public UnixTimestamp operation_group_date_start
        {
            get { return GetPropertyValue<UnixTimestamp>("operation_group_date_start"); }
            set { SetPropertyValue("operation_group_date_start", value); }
        }

        /// <sub name="content">
        /// Liste
        /// </sub>
        /// <sub name="extern">
        /// list_division.division_id
        /// </sub>
        [Column("operation_group_division_id")]
        [Indexed]
        [JsonProperty("operation_group_division_id")]
        public RowIdentifier operation_group_division_id
        {
            // GetListDivision follows this identifier.
            get { return GetPropertyValue<RowIdentifier>("operation_group_division_id"); }
            set { SetPropertyValue("operation_group_division_id", value); }
        }

        /// <sub name="content">
        /// Gruppe
        /// </sub>
        [Column("operation_group_group")]
        [JsonProperty("operation_group_group")]
        public string operation_group_group
        {
            // A null column value comes back as string.Empty, so GetTitle can call StartsWith and
            // concatenate without null checks.
            get { return GetPropertyValue<string>("operation_group_group") ?? string.Empty; }
            set { SetPropertyValue("operation_group_group", value); }
        }

        /// <sub name="content">
        /// Name
        /// </sub>
        [Column("operation_group_name")]
        [JsonProperty("operation_group_name")]
        public string operation_group_name
        {
            get { return GetPropertyValue<string>("operation_group_name") ?? string.Empty; }
            set { SetPropertyValue("operation_group_name", value); }
        }

        /// <sub name="content">
        /// Art der Verschiebung der Tour
        /// -1 - änderbar, 0 - unverschiebbar, +1 - vorgeschlagen
        /// </sub>
        [Column("operation_group_tour_offset")]
        [JsonProperty("operation_group_tour_offset")]
        [JsonConverter(typeof(IntConverter))]
        public int operation_group_tour_offset
        {
            get { return GetPropertyValue<int>("operation_group_tour_offset"); }
            set { SetPropertyValue("operation_group_tour_offset", value); }
        }

        /// <sub name="content">
        /// Tourenplan
        /// </sub>
        /// <sub name="extern">
        /// tourplanner_plan.tourplanner_plan_id
        /// </sub>
        [Column("operation_group_tourplanner_plan_id")]
        [Indexed]
        [JsonProperty("operation_group_tourplanner_plan_id")]
        public RowIdentifier operation_group_tourplanner_plan_id
        {
            // GetTourplannerPlan follows this identifier.
            get { return GetPropertyValue<RowIdentifier>("operation_group_tourplanner_plan_id"); }
            set { SetPropertyValue("operation_group_tourplanner_plan_id", value); }
        }

        /// <sub name="content">
        /// Typ
        /// </sub>
        [Column("operation_group_type")]
        [JsonProperty("operation_group_type")]
        public string operation_group_type
        {
            get { return GetPropertyValue<string>("operation_group_type") ?? string.Empty; }
            set { SetPropertyValue("operation_group_type", value); }
        }

        /// <sub name="content">
        /// Checkin aktiv
        /// 0 - inaktiv, 1 - Standardabfrage, 2 - aktiv, 3 - aktiv und Checkin muss stattfinden
        /// </sub>
        [Column("operation_group_use_checkin")]
        [JsonProperty("operation_group_use_checkin")]
        [JsonConverter(typeof(IntConverter))]
        public int operation_group_use_checkin
        {
            get { return GetPropertyValue<int>("operation_group_use_checkin"); }
            set { SetPropertyValue("operation_group_use_checkin", value); }
        }

        /// <sub name="content">
        /// Tourenplaner aktiv
        /// 0 - inaktiv, 1 - Standardabfrage, 2 - aktiv
        /// </sub>
        [Column("operation_group_use_tourplanner")]
        [JsonProperty("operation_group_use_tourplanner")]
        [JsonConverter(typeof(IntConverter))]
        public int operation_group_use_tourplanner
        {
            get { return GetPropertyValue<int>("operation_group_use_tourplanner"); }
            set { SetPropertyValue("operation_group_use_tourplanner", value); }
        }
		
        /// <summary>
        /// Runs the base Load first so the stored dates are present. It then copies a plain date
        /// into its app counterpart only when the app date is unset; an app date that is already
        /// set is kept. For example, an empty app start with date_start set ends up equal to
        /// date_start.
        /// </summary>
        public override void Load()
        {
            base.Load();

            if (operation_group_app_date_start.IsNull())
            {
                operation_group_app_date_start = operation_group_date_start;
            }

            if (operation_group_app_date_end.IsNull())
            {
                operation_group_app_date_end = operation_group_date_end;
            }
        }

        /// <summary>
        /// Gets the title.
        /// </summary>
        public string GetTitle()
        {
            // Typically name equals "Ost - 2019" and group equals "Ost".
            if (operation_group_name.StartsWith(operation_group_group, System.StringComparison.OrdinalIgnoreCase))
            {
                // The prefix match ignores case, so name "OST Nord" with group "Ost" is returned
                // unchanged. An empty group prefixes every name, so the name alone is returned.
                return operation_group_name;
            }

            // Otherwise the group is put in front of the name with one space between them. Trim
            // drops surplus spaces: group "Ost" with name "2019" gives "Ost 2019", and group "Ost"
            // with an empty name gives "Ost".
            return (operation_group_group + " " + operation_group_name).Trim();
        }
    }
    #endregion

    #region Schema
    /// <summary>
    /// Describes the operation_group table by registering each column name with its CLR type for
    /// OperationGroupModel.
    /// </summary>
    public sealed class OperationGroupTable : Table
    {
        public OperationGroupTable() : base("operation_group", typeof(OperationGroupModel))
        {
            AddMapping("operation_group_app_date_end", typeof(UnixTimestamp));
            AddMapping("operation_group_app_date_start", typeof(UnixTimestamp));
            AddMapping("operation_group_date_end", typeof(UnixTimestamp));
            AddMapping("operation_group_date_start", typeof(UnixTimestamp));
            // The third argument true appears only on the two row identifier columns, the same
            // ones marked Indexed on the model.
            AddMapping("operation_group_division_id", typeof(RowIdentifier), true);
            AddMapping("operation_group_group", typeof(string));
            AddMapping("operation_group_name", typeof(string));
            AddMapping("operation_group_tour_offset", typeof(int));
            AddMapping("operation_group_tourplanner_plan_id", typeof(RowIdentifier), true);
            AddMapping("operation_group_type", typeof(string));
            AddMapping("operation_group_use_checkin", typeof(int));
            AddMapping("operation_group_use_tourplanner", typeof(int));
        }
    }
    #endregion
}
