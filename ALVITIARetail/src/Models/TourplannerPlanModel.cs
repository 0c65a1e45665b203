/*
 * Maps one row of the tourplanner_plan table to a model object and adds display helpers on top of
 * its columns. Each column is a property whose getter and setter read and write the inherited
 * property store through GetPropertyValue and SetPropertyValue with a fixed numeric key.
 * TourplannerPlanTable registers the same column names and types with AddMapping. Instances come
 * from three constructors that differ only in the ModelParameters they hand to the base:
 * caller-supplied, CREATION, or JSON_LOADING with server_id and id. The two id columns link the
 * plan to an operation group and a user, resolved either through GetRelated or by searching
 * caller-supplied PreloadData.
 */
using Newtonsoft.Json;
using ALVITIA.Retail.Tourplanner.Models;
using ALVITIA.Standard;
using ALVITIA.DatabaseSchema;
using System.Linq;
using ALVITIA.Standard.Attributes;
using ALVITIA.Framework;
using ALVITIA.Models;

namespace ALVITIA.Models
{
    /// <summary>
    /// Ties the model to its table class through the generic base; the name in this attribute is
    /// the same name TourplannerPlanTable passes to its base constructor.
    /// </summary>
    [Table("tourplanner_plan")]
    public class TourplannerPlanModel : Model<TourplannerPlanTable>
    {
        /// <summary>
        /// Passes caller-built ModelParameters straight to the base, so the mode and identifiers
        /// are whatever the caller set.
        /// </summary>
        public TourplannerPlanModel(ModelParameters parameters) : base(parameters)
        {
        }

        /// <summary>
        /// Private, so only code inside the class or reflection can use it; it sets Mode to
        /// CREATION and leaves server_id and id unset.
        /// </summary>
        private TourplannerPlanModel() : base(new ModelParameters { Mode = ModelCreationMode.CREATION })
        {
        }
        
        /// <summary>
        /// Newtonsoft.Json calls this constructor when deserializing, binding the server_id and id
        /// values to the parameters by name; the remaining columns are then filled through the
        /// [JsonProperty] setters.
        /// </summary>
        [JsonConstructor]
        private TourplannerPlanModel(
           [JsonProperty] ServerIdentifier server_id,
           [JsonProperty] RowIdentifier id
        ) : base(new ModelParameters { Mode = ModelCreationMode.JSON_LOADING, server_id = server_id, id = id })
        {
        }
        
        public OperationGroupModel GetOperationGroup()
        {
            // Looks up related operation groups by the stored id; a null from GetRelated returns
            // null, otherwise the first element, or the default when the sequence is empty.
            var op_groups = GetRelated<OperationGroupModel>(tourplanner_plan_operation_group_id);
            if (op_groups == null) return null;
            return op_groups.FirstOrDefault();
        }

        public UserModel GetUser()
        {
            // Same pattern for the user id, so a caller must handle a missing user as null.
            var users = GetRelated<UserModel>(tourplanner_plan_user_id);
            if (users == null) return null;
            return users.FirstOrDefault();
        }        

        /* ----- Table Columns ----- */

        [Column("tourplanner_plan_app_version_timestamp")]
        [JsonProperty("tourplanner_plan_app_version_timestamp")]
        [JsonConverter(typeof(Standard.JsonConverters.UnixTimestampWrittenOutConverter))]
        public UnixTimestamp tourplanner_plan_app_version_timestamp
        {
            // Each column getter and setter pass one fixed key to the base property store, and
            // every column in this class has its own key; when copying a property block, keep the
            // getter's and setter's keys in step.
            get { return this.GetPropertyValue<UnixTimestamp>(201247412904947586); }
            set { this.SetPropertyValue<UnixTimestamp>(201247412904947586, value); }
        }

        [Column("tourplanner_plan_comment")]
        [JsonProperty("tourplanner_plan_comment")]
        public string tourplanner_plan_comment
        {
            // Null-coalescing makes a missing value read as string.Empty, never null; every string
            // column in this class follows the same rule.
            get { return this.GetPropertyValue<string>(-6119569993836589096) ?? string.Empty; }
            set { this.SetPropertyValue<string>(-6119569993836589096, value); }
        }

        [Column("tourplanner_plan_index_plan")]
        [JsonProperty("tourplanner_plan_index_plan")]
        [JsonConverter(typeof(Standard.JsonConverters.IntConverter))]
        public int tourplanner_plan_index_plan
        {
            get { return this.GetPropertyValue<int>(2887313694878751391); }
            set { this.SetPropertyValue<int>(2887313694878751391, value); }
        }

        [Column("tourplanner_plan_index_save")]
        [JsonProperty("tourplanner_plan_index_save")]
        [JsonConverter(typeof(Standard.JsonConverters.IntConverter))]
        public int tourplanner_plan_index_save
        {
            get { return this.GetPropertyValue<int>(-8728621952281555751); }
            set { this.SetPropertyValue<int>(-8728621952281555751, value); }
        }

        [Column("tourplanner_plan_mode")]
        [JsonProperty("tourplanner_plan_mode")]
        public string tourplanner_plan_mode
        {
            get { return this.GetPropertyValue<string>(-6367341724434774398) ?? string.Empty; }
            set { this.SetPropertyValue<string>(-6367341724434774398, value); }
        }

        [Column("tourplanner_plan_operation_group_id")]
        [JsonProperty("tourplanner_plan_operation_group_id")]
        public RowIdentifier tourplanner_plan_operation_group_id
        {
            // Read by GetOperationGroup and compared with PreloadData.OperationGroups ids in
            // GetOperationGroupName.
            get { return this.GetPropertyValue<RowIdentifier>(-1746667051307171358); }
            set { this.SetPropertyValue<RowIdentifier>(-1746667051307171358, value); }
        }

        [Column("tourplanner_plan_source")]
        [JsonProperty("tourplanner_plan_source")]
        public string tourplanner_plan_source
        {
            get { return this.GetPropertyValue<string>(4366812240005155238) ?? string.Empty; }
            set { this.SetPropertyValue<string>(4366812240005155238, value); }
        }

        [Column("tourplanner_plan_teams")]
        [JsonProperty("tourplanner_plan_teams")]
        public string tourplanner_plan_teams
        {
            get { return this.GetPropertyValue<string>(-7039612170045651969) ?? string.Empty; }
            set { this.SetPropertyValue<string>(-7039612170045651969, value); }
        }

        [Column("tourplanner_plan_time_planned")]
        [JsonProperty("tourplanner_plan_time_planned")]
        [JsonConverter(typeof(Standard.JsonConverters.UnixTimestampWrittenOutConverter))]
        public UnixTimestamp tourplanner_plan_time_planned
        {
            // GetTimePlanned tests this value with IsNotNull and falls back to stime when it is
            // not set.
            get { return this.GetPropertyValue<UnixTimestamp>(3060017741082585175); }
            set { this.SetPropertyValue<UnixTimestamp>(3060017741082585175, value); }
        }

        [Column("tourplanner_plan_title")]
        [JsonProperty("tourplanner_plan_title")]
        public string tourplanner_plan_title
        {
            get { return this.GetPropertyValue<string>(2131918371788991786) ?? string.Empty; }
            set { this.SetPropertyValue<string>(2131918371788991786, value); }
        }

        [Column("tourplanner_plan_user_id")]
        [JsonProperty("tourplanner_plan_user_id")]
        public RowIdentifier tourplanner_plan_user_id
        {
            // Passed to GetRelated in GetUser and compared with PreloadData.Users ids in
            // GetUserFormatted.
            get { return this.GetPropertyValue<RowIdentifier>(-6749265441307970124); }
            set { this.SetPropertyValue<RowIdentifier>(-6749265441307970124, value); }
        }

        /* ---------------------------------- */


        public string GetTimePlanned()
        {
            // Formats the planned time in local time when it is set; otherwise stime is formatted
            // instead, so one of the two timestamps is always used.
            return tourplanner_plan_time_planned.IsNotNull() ? tourplanner_plan_time_planned.FormatLocal() : stime.FormatLocal();
        }

        public string GetTitle()
        {
            // The title getter maps null to string.Empty, so UppercaseFirst always receives a
            // string here.
            return tourplanner_plan_title.UppercaseFirst();
        }

        public string GetIndices()
        {
            // Builds the label from both index columns; for index_plan 3 and index_save 7 the
            // result is "Planung 3, Zwischenstand 7".
            return $"Planung {tourplanner_plan_index_plan}, Zwischenstand {tourplanner_plan_index_save}";
        }

        public string GetUserFormatted(PreloadData global_data)
        {
            // Finds the first preloaded user whose id equals the stored user id and takes its
            // guid; when none matches, the ?. chain passes a null guid to GetUserByGuid, and a
            // null result from it skips Format.
            var user = _wrapper.Get<ALVITIA.Framework.StandardUserService>().GetUserByGuid(global_data.Users.FirstOrDefault(u => u.id == this.tourplanner_plan_user_id)?.guid)?.Format(_wrapper);
            // Any null along that chain ends as string.Empty, so callers always get a string.
            return user ?? string.Empty;
        }

        public string GetOperationGroupName(PreloadData global_data)
        {
            // Takes the first preloaded operation group with a matching id; if none matches or its
            // name is null, the fixed text "Unbekannter Rollout" is returned.
            return global_data.OperationGroups.FirstOrDefault(og => og.id == this.tourplanner_plan_operation_group_id)?.operation_group_name ?? "Unbekannter Rollout";
        }

        public override void Load()
        {
            // Unlike TourplannerShopModel, this model keeps no fields derived from its columns, so
            // the load and save overrides only defer to the base.
            base.Load();            
        }

        public override void OnSaving()
        {
            base.OnSaving();
        }
    }

    /// <summary>
    /// Registers each column name with its type for tourplanner_plan and names TourplannerPlanModel
    /// as the row type; the eleven mappings match the eleven [Column] properties one-to-one in name
    /// and type, so a new column means adding both to keep them in step.
    /// </summary>
    public sealed class TourplannerPlanTable : Table
    {
        public TourplannerPlanTable() : base("tourplanner_plan", typeof(TourplannerPlanModel))
        {
            this.AddMapping("tourplanner_plan_app_version_timestamp" , typeof(UnixTimestamp));
            this.AddMapping("tourplanner_plan_comment" , typeof(string));
            this.AddMapping("tourplanner_plan_index_plan" , typeof(int));
            this.AddMapping("tourplanner_plan_index_save" , typeof(int));
            this.AddMapping("tourplanner_plan_mode" , typeof(string));
            this.AddMapping("tourplanner_plan_operation_group_id" , typeof(RowIdentifier));
            this.AddMapping("tourplanner_plan_source" , typeof(string));
            this.AddMapping("tourplanner_plan_teams" , typeof(string));
            this.AddMapping("tourplanner_plan_time_planned" , typeof(UnixTimestamp));
            this.AddMapping("tourplanner_plan_title" , typeof(string));
            this.AddMapping("tourplanner_plan_user_id" , typeof(RowIdentifier));
        }
    }
}
