/*
 * Maps a row of the "visit" table to a typed model whose column properties read and write values
 * through keyed calls into the base class's property store. The relation getters turn the stored
 * row identifiers into related models. GetHeaderStatus derives a display status from the status
 * text and the edit, start and end timestamps. FindConfig picks the visit config that applies:
 * first the one referenced directly, then the first match of FindConfigs, which queries
 * VisitConfigService from the most specific division level down to global configs, first for the
 * visit's type and then for untyped configs. The JSON-ignored text properties format the plan date
 * and look up users through services obtained from Wrapper.
 */
using System;
using System.Linq;
using ALVITIA.DatabaseSchema;
using ALVITIA.Standard;
using ALVITIA.Framework;
using ALVITIA.Standard.Attributes;
using ALVITIA.Standard.JsonConverters;
using ALVITIA.Retail;
using Newtonsoft.Json;
using System.Collections.Immutable;
using static ALVITIA.Retail.VisitConfigService;
using System.Linq.Expressions;


namespace ALVITIA.Models
{
    /// <summary>
    /// The column names match the JSON property names, so the database row and the serialized JSON
    /// use the same field names.
    /// </summary>
    [Table("visit")]
    public sealed class VisitModel : Model<VisitTable>
    {
        /// <summary>
        /// Passes the caller's parameters unchanged to the base class, so the caller chooses the
        /// creation mode.
        /// </summary>
        public VisitModel(ModelParameters parameters) : base(parameters)
        {
        }

        /// <summary>
        /// Builds an instance in DefaultValues mode; because it is private, only code inside this
        /// class can call it directly.
        /// </summary>
        private VisitModel() : base(new ModelParameters
        {
            Mode = ModelCreationMode.DefaultValues
        })
        {
        }

        /// <summary>
        /// Newtonsoft calls this constructor during deserialization because of JsonConstructor,
        /// taking server_id and id from the JSON and passing them to the base in JSON mode. The
        /// serializer then fills the remaining columns through their JsonProperty setters.
        /// </summary>
        [JsonConstructor]
        private VisitModel([JsonProperty] ServerIdentifier server_id, [JsonProperty] RowIdentifier id) : base(new ModelParameters
        {
            Mode = ModelCreationMode.JSON,
            server_id = server_id,
            id = id
        })
        {
        }

        /// <summary>
        /// Resolves visit_division_cluster_id to its related model, or returns null when there is
        /// none; if several are related, the first one wins.
        /// </summary>
        public ListDivisionClusterModel GetListDivisionCluster()
        {
            var related = GetRelated<ListDivisionClusterModel>(visit_division_cluster_id);
            if (related == null)
            {
                // This guard is needed because calling FirstOrDefault on a null sequence would
                // throw instead of returning null; the getters below repeat the same pattern for
                // their own foreign keys.
                return null;
            }
            return related.FirstOrDefault();
        }

        public ListDivisionModel GetListDivision()
        {
            var related = GetRelated<ListDivisionModel>(visit_division_id);
            if (related == null)
            {
                return null;
            }
            return related.FirstOrDefault();
        }

        public ListDivisionSubModel GetListDivisionSub()
        {
            var related = GetRelated<ListDivisionSubModel>(visit_division_sub_id);
            if (related == null)
            {
                return null;
            }
            return related.FirstOrDefault();
        }

        public ShopModel GetShop()
        {
            var related = GetRelated<ShopModel>(visit_shop_id);
            if (related == null)
            {
                return null;
            }
            return related.FirstOrDefault();
        }

        public ShopDepartmentModel GetShopDepartment()
        {
            var related = GetRelated<ShopDepartmentModel>(visit_shop_department_id);
            if (related == null)
            {
                return null;
            }
            return related.FirstOrDefault();
        }

        /// <summary>
        /// Returns only the config referenced directly by visit_visit_config_id; FindConfig adds
        /// the division-based fallbacks.
        /// </summary>
        public VisitConfigModel GetVisitConfig()
        {
            var related = GetRelated<VisitConfigModel>(visit_visit_config_id);
            if (related == null)
            {
                return null;
            }
            return related.FirstOrDefault();
        }

        /// <summary>
        /// The getter turns a stored null into an empty string, so GetHeaderStatus can read Length
        /// without a null check. The getter and setter use the same constant key for the value in
        /// the base store.
        /// </summary>
        [Column("_visit_status_done"), JsonProperty("_visit_status_done")]
        public string _visit_status_done
        {
            get => GetPropertyValue<string>(2663791762569792822) ?? string.Empty;
            set => SetPropertyValue(2663791762569792822, value);
        }

        /// <summary>
        /// A non-default value means the visit was saved at least once, which GetHeaderStatus
        /// reports as PROGRESS unless a status text is set.
        /// </summary>
        [Column("_visit_time_edit"), JsonProperty("_visit_time_edit"), JsonConverter(typeof(UnixTimestampWrittenOutConverter))]
        public UnixTimestamp _visit_time_edit
        {
            get => GetPropertyValue<UnixTimestamp>(-4332852842342941691);
            set => SetPropertyValue(-4332852842342941691, value);
        }

        [Column("visit_checkin_time"), JsonProperty("visit_checkin_time"), JsonConverter(typeof(UnixTimestampWrittenOutConverter))]
        public UnixTimestamp visit_checkin_time
        {
            get => GetPropertyValue<UnixTimestamp>(-1467052809039172049);
            set => SetPropertyValue(-1467052809039172049, value);
        }

        [Column("visit_checkout_time"), JsonProperty("visit_checkout_time"), JsonConverter(typeof(UnixTimestampWrittenOutConverter))]
        public UnixTimestamp visit_checkout_time
        {
            get => GetPropertyValue<UnixTimestamp>(-4339528443973522071);
            set => SetPropertyValue(-4339528443973522071, value);
        }

        /// <summary>
        /// The cluster tiers in FindConfigs treat a value of 0 or less as "not set" and skip it;
        /// the division and sub-division ids below follow the same rule.
        /// </summary>
        [Column("visit_division_cluster_id"), JsonProperty("visit_division_cluster_id"), Indexed]
        public RowIdentifier visit_division_cluster_id
        {
            get => GetPropertyValue<RowIdentifier>(-3529579891177659854);
            set => SetPropertyValue(-3529579891177659854, value);
        }

        [Column("visit_division_id"), JsonProperty("visit_division_id"), Indexed]
        public RowIdentifier visit_division_id
        {
            get => GetPropertyValue<RowIdentifier>(3060966950981164296);
            set => SetPropertyValue(3060966950981164296, value);
        }

        [Column("visit_division_sub_id"), JsonProperty("visit_division_sub_id"), Indexed]
        public RowIdentifier visit_division_sub_id
        {
            get => GetPropertyValue<RowIdentifier>(4607020785152194200);
            set => SetPropertyValue(4607020785152194200, value);
        }

        /// <summary>
        /// An unsigned value, so a duration can never be negative; the custom converter handles its
        /// JSON form.
        /// </summary>
        [Column("visit_duration"), JsonProperty("visit_duration"), JsonConverter(typeof(UnsignedIntConverter))]
        public uint visit_duration
        {
            get => GetPropertyValue<uint>(-1948712928768128637);
            set => SetPropertyValue(-1948712928768128637, value);
        }

        /// <summary>
        /// TourplannerTextDate treats zero or negative Unix seconds as an unknown date.
        /// </summary>
        [Column("visit_plan_date"), JsonProperty("visit_plan_date"), Indexed, JsonConverter(typeof(UnixTimestampWrittenOutConverter))]
        public UnixTimestamp visit_plan_date
        {
            get => GetPropertyValue<UnixTimestamp>(-461959309118642173);
            set => SetPropertyValue(-461959309118642173, value);
        }

        /// <summary>
        /// The planned user, as opposed to visit_user_id, the user who actually made the visit; the
        /// two text properties at the end of the class show each one.
        /// </summary>
        [Column("visit_plan_user_id"), JsonProperty("visit_plan_user_id")]
        public RowIdentifier visit_plan_user_id
        {
            get => GetPropertyValue<RowIdentifier>(2337368081332989206);
            set => SetPropertyValue(2337368081332989206, value);
        }

        /// <summary>
        /// Like the other string columns, this getter returns an empty string instead of null.
        /// </summary>
        [Column("visit_reason"), JsonProperty("visit_reason")]
        public string visit_reason
        {
            get => GetPropertyValue<string>(1003706253679509704) ?? string.Empty;
            set => SetPropertyValue(1003706253679509704, value);
        }

        [Column("visit_shop_department_id"), JsonProperty("visit_shop_department_id")]
        public RowIdentifier visit_shop_department_id
        {
            get => GetPropertyValue<RowIdentifier>(-3178626365482983009);
            set => SetPropertyValue(-3178626365482983009, value);
        }

        [Column("visit_shop_id"), JsonProperty("visit_shop_id"), Indexed]
        public RowIdentifier visit_shop_id
        {
            get => GetPropertyValue<RowIdentifier>(3295987145505635253);
            set => SetPropertyValue(3295987145505635253, value);
        }

        [Column("visit_time_end"), JsonProperty("visit_time_end"), JsonConverter(typeof(UnixTimestampWrittenOutConverter))]
        public UnixTimestamp visit_time_end
        {
            get => GetPropertyValue<UnixTimestamp>(-5784820441157252996);
            set => SetPropertyValue(-5784820441157252996, value);
        }

        /// <summary>
        /// GetHeaderStatus only checks start and end against their default values: a set start with
        /// no end means in progress, and both set means OK.
        /// </summary>
        [Column("visit_time_start"), JsonProperty("visit_time_start"), JsonConverter(typeof(UnixTimestampWrittenOutConverter))]
        public UnixTimestamp visit_time_start
        {
            get => GetPropertyValue<UnixTimestamp>(7160863565843926068);
            set => SetPropertyValue(7160863565843926068, value);
        }
        /// <summary>
        /// Null means that no tour day is stored; NullableIntConverter carries that null through
        /// JSON.
        /// </summary>
        [Column("visit_tourplanner_tour_day"), JsonProperty("visit_tourplanner_tour_day"), JsonConverter(typeof(NullableIntConverter))]
        public int? visit_tourplanner_tour_day
        {
            get => GetPropertyValue<int?>(-2732845767431592369);
            set => SetPropertyValue(-2732845767431592369, value);
        }

        [Column("visit_tourplanner_tour_guid"), JsonProperty("visit_tourplanner_tour_guid"), Indexed]
        public string visit_tourplanner_tour_guid
        {
            get => GetPropertyValue<string>(-2267662227437865368) ?? string.Empty;
            set => SetPropertyValue(-2267662227437865368, value);
        }

        [Column("visit_tourplanner_tour_index"), JsonProperty("visit_tourplanner_tour_index"), JsonConverter(typeof(NullableIntConverter))]
        public int? visit_tourplanner_tour_index
        {
            get => GetPropertyValue<int?>(-384928615062540383);
            set => SetPropertyValue(-384928615062540383, value);
        }

        /// <summary>
        /// FindConfigs compares this value with visit_config_type in its first four tiers. The last
        /// tiers ignore it and match only configs whose type is empty or null.
        /// </summary>
        [Column("visit_type"), JsonProperty("visit_type")]
        public string visit_type
        {
            get => GetPropertyValue<string>(-4432486595557215949) ?? string.Empty;
            set => SetPropertyValue(-4432486595557215949, value);
        }

        [Column("visit_user_id"), JsonProperty("visit_user_id")]
        public RowIdentifier visit_user_id
        {
            get => GetPropertyValue<RowIdentifier>(5824778814324510720);
            set => SetPropertyValue(5824778814324510720, value);
        }

        [Column("visit_user_name"), JsonProperty("visit_user_name")]
        public string visit_user_name
        {
            get => GetPropertyValue<string>(-4855091492223936718) ?? string.Empty;
            set => SetPropertyValue(-4855091492223936718, value);
        }

        [Column("visit_visit_config_id"), JsonProperty("visit_visit_config_id")]
        public RowIdentifier visit_visit_config_id
        {
            get => GetPropertyValue<RowIdentifier>(8735212280946375312);
            set => SetPropertyValue(8735212280946375312, value);
        }

        /// <summary>
        /// Search results are labelled with the name of the visiting user.
        /// </summary>
        protected override string _getSearchLabel() { return this.visit_user_name; }
        /// <summary>
        /// The checks run in order, so the status text beats the timestamps. Examples: "OK" gives
        /// OK; "X" gives NOT_OK even with start and end set; no text but an edit time gives
        /// PROGRESS even with start and end set; no text and no edit time but both start and end
        /// gives OK; only a start gives PROGRESS. An end without a start, or nothing at all, falls
        /// through to OPEN.
        /// </summary>
        public VisitHeaderStatus GetHeaderStatus()
        {
            if (_visit_status_done.Length != 0) // Status existiert bereits
            {
                switch (_visit_status_done)
                {
                    case "OK": // Besuch fertig
                        return VisitHeaderStatus.OK;

                    // The match is case-sensitive, so "ok" or "OK " also count as NOT_OK.
                    default: // Anderer Status
                        return VisitHeaderStatus.NOT_OK;
                }
            }
            else if (this._visit_time_edit != default(UnixTimestamp)) // Besuch wurde wenigstens einmal gespeichert
            {
                return VisitHeaderStatus.PROGRESS;
            }
            else if (visit_time_start != default(UnixTimestamp) && this.visit_time_end != default(UnixTimestamp)) // Start Ende wurde gesetzt
            {
                return VisitHeaderStatus.OK;
            }
            else if (visit_time_start != default(UnixTimestamp) && this.visit_time_end == default(UnixTimestamp)) // Wenigstens Start wurde gesetzt
            {
                return VisitHeaderStatus.PROGRESS;
            }
            return VisitHeaderStatus.OPEN;
        }
        /// <summary>
        /// Never returns null. It tries the directly referenced config, then the newest config from
        /// the first matching FindConfigs tier, and finally a new VisitConfigModel built for this
        /// visit's server.
        /// </summary>
        public VisitConfigModel FindConfig()
        {
            VisitConfigModel visit_config = null;
            if (visit_config == null && visit_visit_config_id > 0) // Check visit visit_config_id
            {
                // If the id is set but GetById finds nothing, visit_config stays null and the
                // division-based search below runs.
                visit_config = Wrapper.Get<VisitConfigService>().GetById(this.server_id, this.visit_visit_config_id);
            }

            if (visit_config == null)
            {
                visit_config = FindConfigs().FirstOrDefault();
            }

            // The interpolated strings are built before Log.Debug is called, so the JSON
            // serialization and the GetAll query run on every call, whatever the log level.
            Log.Debug($"use visit config: {visit_config?.ToJson()}");
            Log.Debug($"visit configs: {Wrapper.Get<VisitConfigService>().GetAll(100).ToJson()}");

            return visit_config ?? new VisitConfigModel(TableInstance.Create(_wrapper, this.server_id));
        }
        /// <summary>
        /// Each block runs only while no earlier block found anything, so the result is the
        /// complete list from the first tier that matches. Example: sub id 5, division id 2,
        /// cluster id 0, type "A": it tries sub 5 with type A, then division 2 with type A, skips
        /// the cluster tier, tries global type-A configs, then repeats the division chain for
        /// untyped configs.
        /// </summary>
        public ImmutableArray<VisitConfigModel> FindConfigs()
        {
            // Starting empty makes every "Length == 0" test mean that no earlier tier has matched
            // yet.
            var visit_configs = ImmutableArray<VisitConfigModel>.Empty;
            if (visit_configs.Length == 0 && this.visit_division_sub_id > 0) // Check visit_division_sub_id
            {
                // The explicit cast makes the lambda an expression tree rather than a delegate
                // when it is passed to GetBy.
                var visit_config_list = Wrapper.Get<VisitConfigService>().GetBy((Expression<Func<VisitConfigModel, bool>>)(vc => vc.visit_config_division_sub_id == this.visit_division_sub_id && vc.visit_config_type == this.visit_type));
                if (visit_config_list.Count > 0)
                {
                    // Newest stime first, so FindConfig's FirstOrDefault picks the most recent
                    // config in the winning tier.
                    visit_configs = visit_config_list.OrderByDescending(vc => vc.stime).ToImmutableArray();
                }
            }
            if (visit_configs.Length == 0 && this.visit_division_id > 0) // Check visit_division_id
            {
                var visit_config_list = Wrapper.Get<VisitConfigService>().GetBy((Expression<Func<VisitConfigModel, bool>>)(vc => vc.visit_config_division_id == this.visit_division_id && vc.visit_config_type == this.visit_type));
                if (visit_config_list.Count > 0)
                {
                    visit_configs = visit_config_list.OrderByDescending(vc => vc.stime).ToImmutableArray();
                }
            }
            if (visit_configs.Length == 0 && this.visit_division_cluster_id > 0) // Check visit_division_cluster_id
            {
                var visit_config_list = Wrapper.Get<VisitConfigService>().GetBy((Expression<Func<VisitConfigModel, bool>>)(vc => vc.visit_config_division_cluster_id == this.visit_division_cluster_id && vc.visit_config_type == this.visit_type));
                if (visit_config_list.Count > 0)
                {
                    visit_configs = visit_config_list.OrderByDescending(vc => vc.stime).ToImmutableArray();
                }
            }
            // Requiring all three division ids to be null limits this tier to global configs. It
            // runs even when the visit has division ids and the specific tiers found nothing.
            if (visit_configs.Length == 0) // Check no divisions
            {
                var visit_config_list = Wrapper.Get<VisitConfigService>().GetBy((Expression<Func<VisitConfigModel, bool>>)(vc => vc.visit_config_division_cluster_id.IsNull() && vc.visit_config_division_id.IsNull() && vc.visit_config_division_sub_id.IsNull() && vc.visit_config_type == this.visit_type));
                if (visit_config_list.Count > 0)
                {
                    visit_configs = visit_config_list.OrderByDescending(vc => vc.stime).ToImmutableArray();
                }
            }

            // From here on, the same tier order is searched for configs with an empty or null
            // type, so configs for the visit's own type always take precedence over untyped ones.
            if (visit_configs.Length == 0 && this.visit_division_sub_id > 0) // Check visit_division_sub_id
            {
                var visit_config_list = Wrapper.Get<VisitConfigService>().GetBy((Expression<Func<VisitConfigModel, bool>>)(vc => vc.visit_config_division_sub_id == this.visit_division_sub_id && (vc.visit_config_type == "" || vc.visit_config_type == null)));
                if (visit_config_list.Count > 0)
                {
                    visit_configs = visit_config_list.OrderByDescending(vc => vc.stime).ToImmutableArray();
                }
            }
            if (visit_configs.Length == 0 && this.visit_division_id > 0) // Check visit_division_id
            {
                var visit_config_list = Wrapper.Get<VisitConfigService>().GetBy((Expression<Func<VisitConfigModel, bool>>)(vc => vc.visit_config_division_id == this.visit_division_id && (vc.visit_config_type == "" || vc.visit_config_type == null)));
                if (visit_config_list.Count > 0)
                {
                    visit_configs = visit_config_list.OrderByDescending(vc => vc.stime).ToImmutableArray();
                }
            }
            if (visit_configs.Length == 0 && this.visit_division_cluster_id > 0) // Check visit_division_cluster_id
            {
                var visit_config_list = Wrapper.Get<VisitConfigService>().GetBy((Expression<Func<VisitConfigModel, bool>>)(vc => vc.visit_config_division_cluster_id == this.visit_division_cluster_id && (vc.visit_config_type == "" || vc.visit_config_type == null)));
                if (visit_config_list.Count > 0)
                {
                    visit_configs = visit_config_list.OrderByDescending(vc => vc.stime).ToImmutableArray();
                }
            }
            if (visit_configs.Length == 0) // Check no divisions
            {
                var visit_config_list = Wrapper.Get<VisitConfigService>().GetBy((Expression<Func<VisitConfigModel, bool>>)(vc => vc.visit_config_division_cluster_id.IsNull() && vc.visit_config_division_id.IsNull() && vc.visit_config_division_sub_id.IsNull() && (vc.visit_config_type == "" || vc.visit_config_type == null)));
                if (visit_config_list.Count > 0)
                {
                    visit_configs = visit_config_list.OrderByDescending(vc => vc.stime).ToImmutableArray();
                }
            }

            if (visit_configs.Length == 0) // Check no divisions
            {
                var visit_config_list = Wrapper.Get<VisitConfigService>().GetBy((Expression<Func<VisitConfigModel, bool>>)(vc => vc.visit_config_division_cluster_id.IsNull() && vc.visit_config_division_id.IsNull() && vc.visit_config_division_sub_id.IsNull() && (vc.visit_config_type == "" || vc.visit_config_type == null)));
                if (visit_config_list.Count > 0)
                {
                    visit_configs = visit_config_list.OrderByDescending(vc => vc.stime).ToImmutableArray();
                }
            }

            // An empty array means that no tier matched, and FindConfig then falls back to a new
            // default config.
            return visit_configs;
        }

        /// <summary>
        /// JsonIgnore keeps this derived text out of the serialized visit; an unset date shows the
        /// translated "#unknown" label instead of a formatted local date.
        /// </summary>
        [JsonIgnore]
        public string TourplannerTextDate { get => visit_plan_date.UnixTimeSeconds > 0 ? visit_plan_date.LocalDate.FormatLocal() : "#unknown".Translate(); }

        /// <summary>
        /// Each read queries UserService again for the planned user on this visit's server; nothing
        /// is cached between reads.
        /// </summary>
        [JsonIgnore]
        public string TourplannerTextUser { get => Wrapper.Get<UserService>().GetById(server_id, this.visit_plan_user_id).ToLabelLong("null"); }

        /// <summary>
        /// Same lookup as TourplannerTextUser, but for visit_user_id, the user who actually made
        /// the visit.
        /// </summary>
        [JsonIgnore]
        public string RealTextUser { get => Wrapper.Get<UserService>().GetById(server_id, this.visit_user_id).ToLabelLong("null"); }

    }
}
