/*
 * Maps one row of the tourplanner_shop table, which holds the ids of a shop, a plan, a starting
 * point and an operation group, each resolved by a GetRelated accessor. The assignment source,
 * confirmation status and tour title columns are stored as strings but exposed as the public
 * fields AssignmentSource, ConfirmationStatus and TourTitle. Load fills those fields from the
 * columns after the base load, and OnSaving writes them back before the base save. Because
 * OnSaving overwrites those three columns from the fields, code should change the fields, not the
 * raw columns, between a load and a save. Column properties use the same keyed property store and
 * table-mapping pattern as the plan model.
 */
using Newtonsoft.Json;
using ALVITIA.Retail.Tourplanner.Models;
using System;
using ALVITIA.Standard;
using ALVITIA.DatabaseSchema;
using System.Linq;
using ALVITIA.Standard.Attributes;
using ALVITIA.Models;

namespace ALVITIA.Models
{
    /// <summary>
    /// Bound to TourplannerShopTable through the generic base; the attribute and the table class
    /// use the same table name.
    /// </summary>
    [Table("tourplanner_shop")]
    public class TourplannerShopModel : Model<TourplannerShopTable>
    {
        /// <summary>
        /// Passes caller-built ModelParameters straight to the base, so mode and identifiers are
        /// whatever the caller set.
        /// </summary>
        public TourplannerShopModel(ModelParameters parameters) : base(parameters)
        {
        }

        /// <summary>
        /// Private; sets Mode to CREATION and leaves server_id and id unset.
        /// </summary>
        private TourplannerShopModel() : base(new ModelParameters { Mode = ModelCreationMode.CREATION })
        {
        }
        
        /// <summary>
        /// Used by Newtonsoft.Json when deserializing; server_id and id are bound by parameter name
        /// and reach the base with JSON_LOADING mode.
        /// </summary>
        [JsonConstructor]
        private TourplannerShopModel(
           [JsonProperty] ServerIdentifier server_id,
           [JsonProperty] RowIdentifier id
        ) : base(new ModelParameters { Mode = ModelCreationMode.JSON_LOADING, server_id = server_id, id = id })
        {
        }
        
        public OperationGroupModel GetOperationGroup()
        {
            // Every relation accessor here follows one pattern: GetRelated with the stored id,
            // null when that returns null, otherwise the first element or the default.
            var op_groups = GetRelated<OperationGroupModel>(tourplanner_shop_operation_group_id);
            if (op_groups == null) return null;
            return op_groups.FirstOrDefault();
        }
        public TourplannerPlanModel GetTourplannerPlan()
        {
            var tourplanner_plans = GetRelated<TourplannerPlanModel>(tourplanner_shop_tourplanner_plan_id);
            if (tourplanner_plans == null) return null;
            return tourplanner_plans.FirstOrDefault();
        }
        public TourplannerStartingpointModel GetTourplannerStartingpoint()
        {
            var tourplanner_startingpoints = GetRelated<TourplannerStartingpointModel>(tourplanner_shop_tourplanner_startingpoint_id);
            if (tourplanner_startingpoints == null) return null;
            return tourplanner_startingpoints.FirstOrDefault();
        }
        public ShopModel GetShop()
        {
            var shops = GetRelated<ShopModel>(tourplanner_shop_shop_id);
            if (shops == null) return null;
            return shops.FirstOrDefault();
        }        

        /* ----- Table Columns ----- */

        [Column("tourplanner_shop_assignment_source")]
        [JsonProperty("tourplanner_shop_assignment_source")]
        public string tourplanner_shop_assignment_source
        {
            // Raw text behind AssignmentSource; OnSaving overwrites it from the field, so a direct
            // write here is replaced on the next save unless the field is changed to match.
            get { return this.GetPropertyValue<string>(6299165583678698563) ?? string.Empty; }
            set { this.SetPropertyValue<string>(6299165583678698563, value); }
        }

        [Column("tourplanner_shop_confirmation_status")]
        [JsonProperty("tourplanner_shop_confirmation_status")]
        public string tourplanner_shop_confirmation_status
        {
            // Raw text behind ConfirmationStatus, handled the same way; Load expects hyphenated
            // forms such as "ACCEPTED-FINAL".
            get { return this.GetPropertyValue<string>(8188187350707565138) ?? string.Empty; }
            set { this.SetPropertyValue<string>(8188187350707565138, value); }
        }

        [Column("tourplanner_shop_operation_group_id")]
        [JsonProperty("tourplanner_shop_operation_group_id")]
        public RowIdentifier tourplanner_shop_operation_group_id
        {
            get { return this.GetPropertyValue<RowIdentifier>(1634453840610797319); }
            set { this.SetPropertyValue<RowIdentifier>(1634453840610797319, value); }
        }

        [Column("tourplanner_shop_shop_id")]
        [JsonProperty("tourplanner_shop_shop_id")]
        public RowIdentifier tourplanner_shop_shop_id
        {
            get { return this.GetPropertyValue<RowIdentifier>(-4799140984266331020); }
            set { this.SetPropertyValue<RowIdentifier>(-4799140984266331020, value); }
        }

        [Column("tourplanner_shop_tourplanner_plan_id")]
        [JsonProperty("tourplanner_shop_tourplanner_plan_id")]
        public RowIdentifier tourplanner_shop_tourplanner_plan_id
        {
            get { return this.GetPropertyValue<RowIdentifier>(-7393965283915863087); }
            set { this.SetPropertyValue<RowIdentifier>(-7393965283915863087, value); }
        }

        [Column("tourplanner_shop_tourplanner_startingpoint_id")]
        [JsonProperty("tourplanner_shop_tourplanner_startingpoint_id")]
        public RowIdentifier tourplanner_shop_tourplanner_startingpoint_id
        {
            get { return this.GetPropertyValue<RowIdentifier>(4131524136992134454); }
            set { this.SetPropertyValue<RowIdentifier>(4131524136992134454, value); }
        }

        [Column("tourplanner_shop_tourplanner_tour_title")]
        [JsonProperty("tourplanner_shop_tourplanner_tour_title")]
        public string tourplanner_shop_tourplanner_tour_title
        {
            // Source of TourTitle: Load wraps this text and OnSaving replaces it with
            // TourTitle.Text.
            get { return this.GetPropertyValue<string>(-8876689688269463612) ?? string.Empty; }
            set { this.SetPropertyValue<string>(-8876689688269463612, value); }
        }

        /* ---------------------------------- */


        public TourTitle TourTitle;

        /// <summary>
        /// Set by Load from the assignment source column and read by OnSaving; NONE covers an empty
        /// column and any text Load does not recognise.
        /// </summary>
        public ALVITIA.Models.AssignmentSource AssignmentSource;

        /// <summary>
        /// Same lifecycle as AssignmentSource, for the confirmation status column.
        /// </summary>
        public ALVITIA.Models.ConfirmationStatus ConfirmationStatus;

        public override void Load()
        {
            // The base load runs first and the fields are then derived from the column getters,
            // which never return null, so each switch sees at least an empty string.
            base.Load();            
            // A new TourTitle is built on every Load, replacing any earlier instance.
            this.TourTitle = new TourTitle(tourplanner_shop_tourplanner_tour_title);
            // Matching is exact and case-sensitive: "ALGO" and "HARDCODED" map to their members,
            // while "algo", an empty string or any other text falls to NONE.
            switch (tourplanner_shop_assignment_source)
            {
                case "ALGO":
                    {
                        this.AssignmentSource = ALVITIA.Models.AssignmentSource.ALGO;
                        break;
                    }
                case "HARDCODED":
                    {
                        this.AssignmentSource = ALVITIA.Models.AssignmentSource.HARDCODED;
                        break;
                    }
                default:
                    {
                        this.AssignmentSource = ALVITIA.Models.AssignmentSource.NONE;
                        break;
                    }
            }
            // Stored values use hyphens where the member names use underscores, so
            // "ACCEPTED-FINAL" maps to ACCEPTED_FINAL, while "ACCEPTED_FINAL" with an underscore
            // is not matched and becomes NONE.
            switch (tourplanner_shop_confirmation_status)
            {
                case "ACCEPTED":
                    {
                        this.ConfirmationStatus = ALVITIA.Models.ConfirmationStatus.ACCEPTED;
                        break;
                    }
                case "DECLINED":
                    {
                        this.ConfirmationStatus = ALVITIA.Models.ConfirmationStatus.DECLINED;
                        break;
                    }
                case "ACCEPTED-FINAL":
                    {
                        this.ConfirmationStatus = ALVITIA.Models.ConfirmationStatus.ACCEPTED_FINAL;
                        break;
                    }
                case "DECLINED-FINAL":
                    {
                        this.ConfirmationStatus = ALVITIA.Models.ConfirmationStatus.DECLINED_FINAL;
                        break;
                    }
                default:
                    {
                        this.ConfirmationStatus = ALVITIA.Models.ConfirmationStatus.NONE;
                        break;
                    }
            }
        }

        public override void OnSaving()
        {
            // Expects TourTitle to be non-null, as Load leaves it, because its Text is read here.
            tourplanner_shop_tourplanner_tour_title = this.TourTitle.Text;
            // NONE is written as an empty string, which Load maps back to NONE; other members are
            // written as their name with '_' turned into '-'. An unrecognised text, already NONE
            // after Load, is therefore saved as an empty string.
            tourplanner_shop_assignment_source = this.AssignmentSource == ALVITIA.Models.AssignmentSource.NONE ? string.Empty : this.AssignmentSource.ToString().Replace('_', '-');
            // ACCEPTED_FINAL is saved as "ACCEPTED-FINAL", exactly the text the Load switch
            // expects, so each named status survives a save followed by a load.
            tourplanner_shop_confirmation_status = this.ConfirmationStatus == ALVITIA.Models.ConfirmationStatus.NONE ? string.Empty : this.ConfirmationStatus.ToString().Replace('_', '-');

            // The three columns are assigned before base.OnSaving runs, so the base sees the
            // updated values.
            base.OnSaving();
        }


    }
    /// <summary>
    /// Registers the seven columns with their types; each entry matches a [Column] property of
    /// TourplannerShopModel in name and type.
    /// </summary>
    public sealed class TourplannerShopTable : Table
    {
        public TourplannerShopTable() : base("tourplanner_shop", typeof(TourplannerShopModel))
        {
            this.AddMapping("tourplanner_shop_assignment_source" , typeof(string));
            this.AddMapping("tourplanner_shop_confirmation_status" , typeof(string));
            this.AddMapping("tourplanner_shop_operation_group_id" , typeof(RowIdentifier));
            this.AddMapping("tourplanner_shop_shop_id" , typeof(RowIdentifier));
            this.AddMapping("tourplanner_shop_tourplanner_plan_id" , typeof(RowIdentifier));
            this.AddMapping("tourplanner_shop_tourplanner_startingpoint_id" , typeof(RowIdentifier));
            this.AddMapping("tourplanner_shop_tourplanner_tour_title" , typeof(string));
        }
    }
}
