/*
 * PostoolModel maps a row of the postool table onto typed properties and reads related rows
 * through their id columns. Each property reads and writes through the base model's property
 * store, keyed by a fixed PropertyNameHash. Before each save, OnSaving normalizes the serial,
 * copies the division from the type and fills in a default status. It then rebuilds a JSON
 * diagnostics blob that compares the attached products and materials, port by port, against the
 * filtered layouts, and it may move the guideline. Pickup stamps the pickup time and queues a
 * cascade. OnSavedAsync runs that cascade after the base save by picking up and saving every row
 * whose parent_postool_id is this id. AssignToShop and the location-part helpers rewrite fields on
 * the in-memory model, and the nested classes define the shape of the diagnostics JSON.
 */
using ALVITIA.AppFramework;
using ALVITIA.DatabaseQueries;
using ALVITIA.DatabaseSchema;
using ALVITIA.Standard;
using ALVITIA.Exceptions;
using ALVITIA.Framework;
using ALVITIA.Logging;
using ALVITIA.Retail;
using ALVITIA.Standard.Attributes;
using ALVITIA.Standard.JsonConverters;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace ALVITIA.Models
{
    /// <summary>
    /// The Table attribute binds this model to the postool table, and the generic base argument
    /// PostoolTable is the table type the base works with.
    /// </summary>
    [Table("postool")]
    public sealed class PostoolModel
    : Model<PostoolTable>, IShopReference
    {
		/// <summary>
		/// Pickup sets this flag and OnSavedAsync clears it. It is a plain private field, not a
		/// column or a JSON property, so the queued cascade runs only when this same instance is
		/// saved afterwards.
		/// </summary>
		private Boolean _is_pickup_children_queued = false;

		/// <summary>
		/// Passes the caller's creation parameters straight to the base model.
		/// </summary>
		public PostoolModel(ModelParameters parameters) : base(parameters) { }

		/// <summary>
		/// Holds the column name of postool_postool_layout_id as a string, for code that must name
		/// that column rather than use the property.
		/// </summary>
		public const string FIELD_postool_postool_layout_id = "postool_postool_layout_id";
		/// <summary>
		/// This private constructor builds an instance in Create mode with no ids set.
		/// </summary>
		private PostoolModel() : base(new ModelParameters { Mode = ModelCreationMode.Create }) { }

		/// <summary>
		/// Newtonsoft uses this constructor when deserializing. Only server_id and id go to the
		/// base, in Missing mode. Newtonsoft then assigns the remaining JSON members through the
		/// public property setters.
		/// </summary>
		[JsonConstructor]
		private PostoolModel
		(
			[JsonProperty] ServerIdentifier server_id,
			[JsonProperty] RowIdentifier id
		) :
		base(new ModelParameters { Mode = ModelCreationMode.Missing, server_id = server_id, id = id }) { }

		/// <summary>
		/// Every Get* lookup below works the same way: it passes one id column to base.GetRelated
		/// and returns the first match. It returns null when GetRelated returns null or an empty
		/// sequence.
		/// </summary>
		public ListTypePostoolLayoutModel GetListTypePostoolLayout()
		{
			var models = base.GetRelated<ListTypePostoolLayoutModel>(this.type_postool_layout_id);
			if (models == null) return null;
			return models.FirstOrDefault();
		}
		public PostoolGuidelineModel GetPostoolGuideline()
		{
			var models = base.GetRelated<PostoolGuidelineModel>(this.postool_postool_guideline_id);
			if (models == null) return null;
			return models.FirstOrDefault();
		}
		public PostoolLayoutModel GetPostoolLayout()
		{
			var models = base.GetRelated<PostoolLayoutModel>(this.postool_postool_layout_id);
			if (models == null) return null;
			return models.FirstOrDefault();
		}
		public ActionModel GetAction()
		{
			var models = base.GetRelated<ActionModel>(this.action_id);
			if (models == null) return null;
			return models.FirstOrDefault();
		}
		public VisitActionModel GetVisitAction()
		{
			var models = base.GetRelated<VisitActionModel>(this.postool_visit_action_id);
			if (models == null) return null;
			return models.FirstOrDefault();
		}
		public RequestActionModel GetRequestAction()
		{
			var models = base.GetRelated<RequestActionModel>(this.postool_request_action_id);
			if (models == null) return null;
			return models.FirstOrDefault();
		}
		public TicketActionModel GetTicketAction()
		{
			var models = base.GetRelated<TicketActionModel>(this.postool_ticket_action_id);
			if (models == null) return null;
			return models.FirstOrDefault();
		}
		public FmsSurveyActionModel GetFmsSurveyAction()
		{
			var models = base.GetRelated<FmsSurveyActionModel>(this.postool_fms_survey_action_id);
			if (models == null) return null;
			return models.FirstOrDefault();
		}
		public ListDivisionModel GetListDivision()
		{
			var models = base.GetRelated<ListDivisionModel>(this.postool_division_id);
			if (models == null) return null;
			return models.FirstOrDefault();
		}
		/// <summary>
		/// This returns the parent row through GetRelated on parent_postool_id. The parent_postool
		/// property further down reaches the same parent through PostoolService.GetById instead.
		/// </summary>
		public PostoolModel GetPostool()
		{
			var models = base.GetRelated<PostoolModel>(this.parent_postool_id);
			if (models == null) return null;
			return models.FirstOrDefault();
		}
		public ShopDepartmentModel GetShopDepartment()
		{
			var models = base.GetRelated<ShopDepartmentModel>(this.postool_shop_department_id);
			if (models == null) return null;
			return models.FirstOrDefault();
		}
		public ShopModel GetShop()
		{
			var models = base.GetRelated<ShopModel>(this.shop_id);
			if (models == null) return null;
			return models.FirstOrDefault();
		}
		/// <summary>
		/// OnSaving reads the type row returned here to derive postool_division_id. The
		/// display-name builders and IsSerialValid also read it.
		/// </summary>
		public ListTypePostoolModel GetListTypePostool()
		{
			var models = base.GetRelated<ListTypePostoolModel>(this.type_postool_id);
			if (models == null) return null;
			return models.FirstOrDefault();
		}
		public UserModel GetUser()
		{
			var models = base.GetRelated<UserModel>(this.user_id);
			if (models == null) return null;
			return models.FirstOrDefault();
		}
		public ListTypePostoolPortlayoutModel GetListTypePostoolPortlayout()
		{
			var models = base.GetRelated<ListTypePostoolPortlayoutModel>(this.postool_type_postool_portlayout_id);
			if (models == null) return null;
			return models.FirstOrDefault();
		}
		public SupplierModel GetSupplier()
		{
			var models = base.GetRelated<SupplierModel>(this.postool_supplier_id);
			if (models == null) return null;
			return models.FirstOrDefault();
		}
		public ListTypePostoolModuleModel GetListTypePostoolModule()
		{
			var models = base.GetRelated<ListTypePostoolModuleModel>(this.postool_type_postool_module_id);
			if (models == null) return null;
			return models.FirstOrDefault();
		}

		/// <summary>
		/// Every getter and setter below goes through the base GetPropertyValue and
		/// SetPropertyValue, keyed by a PropertyNameHash constant. AssignToShop and Pickup set this
		/// flag to 1, and no code in this class sets it back.
		/// </summary>
		[Column("_is_pickup_unsynced")]
		[JsonProperty("_is_pickup_unsynced")]
		[JsonConverter(typeof(UnsignedIntConverter))]
        public UInt32 _is_pickup_unsynced
		{
			// The trailing comment names the column that this key belongs to. The getter and
			// setter must use the same constant, or they would read and write different slots.
			get => base.GetPropertyValue<UInt32>((PropertyNameHash)7538908155011041468L); // _is_pickup_unsynced
			set => base.SetPropertyValue<UInt32>((PropertyNameHash)7538908155011041468L, value); // _is_pickup_unsynced
		}

		[Column("action_id")]
		[JsonProperty("action_id")]
		[Indexed]
		public RowIdentifier action_id
		{
			get => base.GetPropertyValue<RowIdentifier>((PropertyNameHash)6511235484255347404L); // action_id
			set => base.SetPropertyValue<RowIdentifier>((PropertyNameHash)6511235484255347404L, value); // action_id
		}

		[Column("parent_postool_id")]
		[JsonProperty("parent_postool_id")]
		[Indexed]
		public RowIdentifier parent_postool_id
		{
			// A negative constant needs unchecked here. Without it, converting the constant to
			// PropertyNameHash would raise a compile-time overflow error.
			get => base.GetPropertyValue<RowIdentifier>(unchecked((PropertyNameHash)(-6243687843112181156L))); // parent_postool_id
			set => base.SetPropertyValue<RowIdentifier>(unchecked((PropertyNameHash)(-6243687843112181156L)), value); // parent_postool_id
		}

		[Column("postool_adaption")]
		[JsonProperty("postool_adaption")]
		public string postool_adaption
		{
			// String getters map a stored null to String.Empty, so callers never read null. The
			// setter stores whatever it is given, null included.
			get => base.GetPropertyValue<string>(unchecked((PropertyNameHash)(-8392073308038659975L))) ?? String.Empty; // postool_adaption
			set => base.SetPropertyValue<string>(unchecked((PropertyNameHash)(-8392073308038659975L)), value); // postool_adaption
		}

		[Column("postool_alarm_kumoh_1")]
		[JsonProperty("postool_alarm_kumoh_1")]
		public string postool_alarm_kumoh_1
		{
			get => base.GetPropertyValue<string>(unchecked((PropertyNameHash)(-5696338721694233323L))) ?? String.Empty; // postool_alarm_kumoh_1
			set => base.SetPropertyValue<string>(unchecked((PropertyNameHash)(-5696338721694233323L)), value); // postool_alarm_kumoh_1
		}

		[Column("postool_alarm_kumoh_3")]
		[JsonProperty("postool_alarm_kumoh_3")]
		public string postool_alarm_kumoh_3
		{
			get => base.GetPropertyValue<string>(unchecked((PropertyNameHash)(-8981282829142216988L))) ?? String.Empty; // postool_alarm_kumoh_3
			set => base.SetPropertyValue<string>(unchecked((PropertyNameHash)(-8981282829142216988L)), value); // postool_alarm_kumoh_3
		}

		[Column("postool_alarm_kumoh_5")]
		[JsonProperty("postool_alarm_kumoh_5")]
		public string postool_alarm_kumoh_5
		{
			get => base.GetPropertyValue<string>(unchecked((PropertyNameHash)(-1375746597336377902L))) ?? String.Empty; // postool_alarm_kumoh_5
			set => base.SetPropertyValue<string>(unchecked((PropertyNameHash)(-1375746597336377902L)), value); // postool_alarm_kumoh_5
		}

		[Column("postool_alarm_kumoh_5_version")]
		[JsonProperty("postool_alarm_kumoh_5_version")]
		public string postool_alarm_kumoh_5_version
		{
			get => base.GetPropertyValue<string>((PropertyNameHash)5151442430027688592L) ?? String.Empty; // postool_alarm_kumoh_5_version
			set => base.SetPropertyValue<string>((PropertyNameHash)5151442430027688592L, value); // postool_alarm_kumoh_5_version
		}

		[Column("postool_alarm_kumoh_6")]
		[JsonProperty("postool_alarm_kumoh_6")]
		public string postool_alarm_kumoh_6
		{
			get => base.GetPropertyValue<string>(unchecked((PropertyNameHash)(-8462183433300186840L))) ?? String.Empty; // postool_alarm_kumoh_6
			set => base.SetPropertyValue<string>(unchecked((PropertyNameHash)(-8462183433300186840L)), value); // postool_alarm_kumoh_6
		}

		[Column("postool_app_layout_diagnostics")]
		[JsonProperty("postool_app_layout_diagnostics")]
		public string postool_app_layout_diagnostics
		{
			get => base.GetPropertyValue<string>(unchecked((PropertyNameHash)(-7027246078324686062L))) ?? String.Empty; // postool_app_layout_diagnostics
			set => base.SetPropertyValue<string>(unchecked((PropertyNameHash)(-7027246078324686062L)), value); // postool_app_layout_diagnostics
		}

		/// <summary>
		/// UInt32 columns are written to and read from JSON through UnsignedIntConverter.
		/// </summary>
		[Column("postool_configuration_bench")]
		[JsonProperty("postool_configuration_bench")]
		[JsonConverter(typeof(UnsignedIntConverter))]
        public UInt32 postool_configuration_bench
		{
			get => base.GetPropertyValue<UInt32>((PropertyNameHash)5601880938971774653L); // postool_configuration_bench
			set => base.SetPropertyValue<UInt32>((PropertyNameHash)5601880938971774653L, value); // postool_configuration_bench
		}

		[Column("postool_configuration_bench_b")]
		[JsonProperty("postool_configuration_bench_b")]
		[JsonConverter(typeof(UnsignedIntConverter))]
        public UInt32 postool_configuration_bench_b
		{
			get => base.GetPropertyValue<UInt32>((PropertyNameHash)6931546605552996846L); // postool_configuration_bench_b
			set => base.SetPropertyValue<UInt32>((PropertyNameHash)6931546605552996846L, value); // postool_configuration_bench_b
		}

		[Column("postool_configuration_couch")]
		[JsonProperty("postool_configuration_couch")]
		[JsonConverter(typeof(UnsignedIntConverter))]
        public UInt32 postool_configuration_couch
		{
			get => base.GetPropertyValue<UInt32>((PropertyNameHash)4602736061153977258L); // postool_configuration_couch
			set => base.SetPropertyValue<UInt32>((PropertyNameHash)4602736061153977258L, value); // postool_configuration_couch
		}

		[Column("postool_configuration_couch_b")]
		[JsonProperty("postool_configuration_couch_b")]
		[JsonConverter(typeof(UnsignedIntConverter))]
        public UInt32 postool_configuration_couch_b
		{
			get => base.GetPropertyValue<UInt32>((PropertyNameHash)8084442685361041382L); // postool_configuration_couch_b
			set => base.SetPropertyValue<UInt32>((PropertyNameHash)8084442685361041382L, value); // postool_configuration_couch_b
		}

		[Column("postool_configuration_header")]
		[JsonProperty("postool_configuration_header")]
		public string postool_configuration_header
		{
			get => base.GetPropertyValue<string>(unchecked((PropertyNameHash)(-104220197911284554L))) ?? String.Empty; // postool_configuration_header
			set => base.SetPropertyValue<string>(unchecked((PropertyNameHash)(-104220197911284554L)), value); // postool_configuration_header
		}

		[Column("postool_configuration_panel")]
		[JsonProperty("postool_configuration_panel")]
		public string postool_configuration_panel
		{
			get => base.GetPropertyValue<string>((PropertyNameHash)7702803879107474423L) ?? String.Empty; // postool_configuration_panel
			set => base.SetPropertyValue<string>((PropertyNameHash)7702803879107474423L, value); // postool_configuration_panel
		}

		[Column("postool_configuration_pillar")]
		[JsonProperty("postool_configuration_pillar")]
		[JsonConverter(typeof(UnsignedIntConverter))]
        public UInt32 postool_configuration_pillar
		{
			get => base.GetPropertyValue<UInt32>(unchecked((PropertyNameHash)(-2933666134690600326L))); // postool_configuration_pillar
			set => base.SetPropertyValue<UInt32>(unchecked((PropertyNameHash)(-2933666134690600326L)), value); // postool_configuration_pillar
		}

		[Column("postool_configuration_signagepole")]
		[JsonProperty("postool_configuration_signagepole")]
		public string postool_configuration_signagepole
		{
			get => base.GetPropertyValue<string>((PropertyNameHash)545748264465265516L) ?? String.Empty; // postool_configuration_signagepole
			set => base.SetPropertyValue<string>((PropertyNameHash)545748264465265516L, value); // postool_configuration_signagepole
		}

		[Column("postool_configuration_stele")]
		[JsonProperty("postool_configuration_stele")]
		[JsonConverter(typeof(UnsignedIntConverter))]
        public UInt32 postool_configuration_stele
		{
			get => base.GetPropertyValue<UInt32>(unchecked((PropertyNameHash)(-4507794165285798333L))); // postool_configuration_stele
			set => base.SetPropertyValue<UInt32>(unchecked((PropertyNameHash)(-4507794165285798333L)), value); // postool_configuration_stele
		}

		[Column("postool_configuration_table")]
		[JsonProperty("postool_configuration_table")]
		[JsonConverter(typeof(UnsignedIntConverter))]
        public UInt32 postool_configuration_table
		{
			get => base.GetPropertyValue<UInt32>((PropertyNameHash)7809200501124098794L); // postool_configuration_table
			set => base.SetPropertyValue<UInt32>((PropertyNameHash)7809200501124098794L, value); // postool_configuration_table
		}

		[Column("postool_configuration_table_b")]
		[JsonProperty("postool_configuration_table_b")]
		[JsonConverter(typeof(UnsignedIntConverter))]
        public UInt32 postool_configuration_table_b
		{
			get => base.GetPropertyValue<UInt32>((PropertyNameHash)8030232735771701357L); // postool_configuration_table_b
			set => base.SetPropertyValue<UInt32>((PropertyNameHash)8030232735771701357L, value); // postool_configuration_table_b
		}

		/// <summary>
		/// Nullable doubles go through NullableDoubleConverter, so an unset dimension stays null
		/// rather than becoming 0.
		/// </summary>
		[Column("postool_dim1_d")]
		[JsonProperty("postool_dim1_d")]
		[JsonConverter(typeof(NullableDoubleConverter))]
		public Double? postool_dim1_d
		{
			get => base.GetPropertyValue<Double?>(unchecked((PropertyNameHash)(-89743157350256859L))); // postool_dim1_d
			set => base.SetPropertyValue<Double?>(unchecked((PropertyNameHash)(-89743157350256859L)), value); // postool_dim1_d
		}

		[Column("postool_dim1_h")]
		[JsonProperty("postool_dim1_h")]
		[JsonConverter(typeof(NullableDoubleConverter))]
		public Double? postool_dim1_h
		{
			get => base.GetPropertyValue<Double?>((PropertyNameHash)8821994433573160586L); // postool_dim1_h
			set => base.SetPropertyValue<Double?>((PropertyNameHash)8821994433573160586L, value); // postool_dim1_h
		}

		[Column("postool_dim1_w")]
		[JsonProperty("postool_dim1_w")]
		[JsonConverter(typeof(NullableDoubleConverter))]
		public Double? postool_dim1_w
		{
			get => base.GetPropertyValue<Double?>((PropertyNameHash)5812891405440910761L); // postool_dim1_w
			set => base.SetPropertyValue<Double?>((PropertyNameHash)5812891405440910761L, value); // postool_dim1_w
		}

		[Column("postool_dim2_d")]
		[JsonProperty("postool_dim2_d")]
		[JsonConverter(typeof(NullableDoubleConverter))]
		public Double? postool_dim2_d
		{
			get => base.GetPropertyValue<Double?>((PropertyNameHash)7417078908226229160L); // postool_dim2_d
			set => base.SetPropertyValue<Double?>((PropertyNameHash)7417078908226229160L, value); // postool_dim2_d
		}

		[Column("postool_dim2_h")]
		[JsonProperty("postool_dim2_h")]
		[JsonConverter(typeof(NullableDoubleConverter))]
		public Double? postool_dim2_h
		{
			get => base.GetPropertyValue<Double?>(unchecked((PropertyNameHash)(-3860379671961398318L))); // postool_dim2_h
			set => base.SetPropertyValue<Double?>(unchecked((PropertyNameHash)(-3860379671961398318L)), value); // postool_dim2_h
		}

		[Column("postool_dim2_w")]
		[JsonProperty("postool_dim2_w")]
		[JsonConverter(typeof(NullableDoubleConverter))]
		public Double? postool_dim2_w
		{
			get => base.GetPropertyValue<Double?>(unchecked((PropertyNameHash)(-2873282339768040543L))); // postool_dim2_w
			set => base.SetPropertyValue<Double?>(unchecked((PropertyNameHash)(-2873282339768040543L)), value); // postool_dim2_w
		}

		/// <summary>
		/// OnSaving overwrites this field from the type's type_postool_division_id, or with 0 when
		/// no type is found. A value assigned directly therefore does not survive a save.
		/// </summary>
		[Column("postool_division_id")]
		[JsonProperty("postool_division_id")]
		[Indexed]
		public RowIdentifier postool_division_id
		{
			get => base.GetPropertyValue<RowIdentifier>(unchecked((PropertyNameHash)(-1332251160790219372L))); // postool_division_id
			set => base.SetPropertyValue<RowIdentifier>(unchecked((PropertyNameHash)(-1332251160790219372L)), value); // postool_division_id
		}

		[Column("postool_floor_d")]
		[JsonProperty("postool_floor_d")]
		[JsonConverter(typeof(NullableDoubleConverter))]
		public Double? postool_floor_d
		{
			get => base.GetPropertyValue<Double?>((PropertyNameHash)3860876559216224123L); // postool_floor_d
			set => base.SetPropertyValue<Double?>((PropertyNameHash)3860876559216224123L, value); // postool_floor_d
		}

		[Column("postool_floor_w")]
		[JsonProperty("postool_floor_w")]
		[JsonConverter(typeof(NullableDoubleConverter))]
		public Double? postool_floor_w
		{
			get => base.GetPropertyValue<Double?>((PropertyNameHash)4821301586664468005L); // postool_floor_w
			set => base.SetPropertyValue<Double?>((PropertyNameHash)4821301586664468005L, value); // postool_floor_w
		}

		[Column("postool_fms_survey_action_id")]
		[JsonProperty("postool_fms_survey_action_id")]
		[Indexed]
		public RowIdentifier postool_fms_survey_action_id
		{
			get => base.GetPropertyValue<RowIdentifier>(unchecked((PropertyNameHash)(-4197486696172295412L))); // postool_fms_survey_action_id
			set => base.SetPropertyValue<RowIdentifier>(unchecked((PropertyNameHash)(-4197486696172295412L)), value); // postool_fms_survey_action_id
		}

		[Column("postool_has_floor")]
		[JsonProperty("postool_has_floor")]
		[JsonConverter(typeof(UnsignedIntConverter))]
        public UInt32 postool_has_floor
		{
			get => base.GetPropertyValue<UInt32>(unchecked((PropertyNameHash)(-483984247871165922L))); // postool_has_floor
			set => base.SetPropertyValue<UInt32>(unchecked((PropertyNameHash)(-483984247871165922L)), value); // postool_has_floor
		}

		[Column("postool_is_module")]
		[JsonProperty("postool_is_module")]
		[JsonConverter(typeof(UnsignedIntConverter))]
        public UInt32 postool_is_module
		{
			get => base.GetPropertyValue<UInt32>((PropertyNameHash)5087152746278908157L); // postool_is_module
			set => base.SetPropertyValue<UInt32>((PropertyNameHash)5087152746278908157L, value); // postool_is_module
		}

		[Column("postool_location")]
		[JsonProperty("postool_location")]
		public string postool_location
		{
			get => base.GetPropertyValue<string>((PropertyNameHash)3539413307022505769L) ?? String.Empty; // postool_location
			set => base.SetPropertyValue<string>((PropertyNameHash)3539413307022505769L, value); // postool_location
		}

		[Column("postool_placement_entrance")]
		[JsonProperty("postool_placement_entrance")]
		[JsonConverter(typeof(UnsignedIntConverter))]
        public UInt32 postool_placement_entrance
		{
			get => base.GetPropertyValue<UInt32>(unchecked((PropertyNameHash)(-6455503617260709779L))); // postool_placement_entrance
			set => base.SetPropertyValue<UInt32>(unchecked((PropertyNameHash)(-6455503617260709779L)), value); // postool_placement_entrance
		}

		[Column("postool_placement_escalator")]
		[JsonProperty("postool_placement_escalator")]
		[JsonConverter(typeof(UnsignedIntConverter))]
        public UInt32 postool_placement_escalator
		{
			get => base.GetPropertyValue<UInt32>(unchecked((PropertyNameHash)(-2879425283000340869L))); // postool_placement_escalator
			set => base.SetPropertyValue<UInt32>(unchecked((PropertyNameHash)(-2879425283000340869L)), value); // postool_placement_escalator
		}

		[Column("postool_placement_mainfloor")]
		[JsonProperty("postool_placement_mainfloor")]
		[JsonConverter(typeof(UnsignedIntConverter))]
        public UInt32 postool_placement_mainfloor
		{
			get => base.GetPropertyValue<UInt32>(unchecked((PropertyNameHash)(-1815501790235222912L))); // postool_placement_mainfloor
			set => base.SetPropertyValue<UInt32>(unchecked((PropertyNameHash)(-1815501790235222912L)), value); // postool_placement_mainfloor
		}

		/// <summary>
		/// _updateLayoutDiagnostics can replace this guideline id while a save runs, so the value
		/// saved may differ from the one that was set.
		/// </summary>
		[Column("postool_postool_guideline_id")]
		[JsonProperty("postool_postool_guideline_id")]
		[Indexed]
		public RowIdentifier postool_postool_guideline_id
		{
			get => base.GetPropertyValue<RowIdentifier>(unchecked((PropertyNameHash)(-8678369557445378182L))); // postool_postool_guideline_id
			set => base.SetPropertyValue<RowIdentifier>(unchecked((PropertyNameHash)(-8678369557445378182L)), value); // postool_postool_guideline_id
		}

		[Column("postool_postool_layout_id")]
		[JsonProperty("postool_postool_layout_id")]
		[Indexed]
		public RowIdentifier postool_postool_layout_id
		{
			get => base.GetPropertyValue<RowIdentifier>((PropertyNameHash)4622110774501264054L); // postool_postool_layout_id
			set => base.SetPropertyValue<RowIdentifier>((PropertyNameHash)4622110774501264054L, value); // postool_postool_layout_id
		}

		[Column("postool_prio")]
		[JsonProperty("postool_prio")]
		[JsonConverter(typeof(IntConverter))]
        public Int32 postool_prio
		{
			get => base.GetPropertyValue<Int32>((PropertyNameHash)2122485580827473679L); // postool_prio
			set => base.SetPropertyValue<Int32>((PropertyNameHash)2122485580827473679L, value); // postool_prio
		}

		[Column("postool_request_action_id")]
		[JsonProperty("postool_request_action_id")]
		[Indexed]
		public RowIdentifier postool_request_action_id
		{
			get => base.GetPropertyValue<RowIdentifier>(unchecked((PropertyNameHash)(-3544333849484075083L))); // postool_request_action_id
			set => base.SetPropertyValue<RowIdentifier>(unchecked((PropertyNameHash)(-3544333849484075083L)), value); // postool_request_action_id
		}

		/// <summary>
		/// OnSaving upper-cases and trims this indexed value, and for date-like serials it also
		/// strips the hyphens before storing.
		/// </summary>
		[Column("postool_serial")]
		[JsonProperty("postool_serial")]
		[Indexed]
		public string postool_serial
		{
			get => base.GetPropertyValue<string>(unchecked((PropertyNameHash)(-8162119343009979480L))) ?? String.Empty; // postool_serial
			set => base.SetPropertyValue<string>(unchecked((PropertyNameHash)(-8162119343009979480L)), value); // postool_serial
		}

		[Column("postool_shop_asset_guid")]
		[JsonProperty("postool_shop_asset_guid")]
		public string postool_shop_asset_guid
		{
			get => base.GetPropertyValue<string>((PropertyNameHash)7229458814033221325L) ?? String.Empty; // postool_shop_asset_guid
			set => base.SetPropertyValue<string>((PropertyNameHash)7229458814033221325L, value); // postool_shop_asset_guid
		}

		[Column("postool_shop_department_id")]
		[JsonProperty("postool_shop_department_id")]
		[Indexed]
		public RowIdentifier postool_shop_department_id
		{
			get => base.GetPropertyValue<RowIdentifier>(unchecked((PropertyNameHash)(-4227803933499700121L))); // postool_shop_department_id
			set => base.SetPropertyValue<RowIdentifier>(unchecked((PropertyNameHash)(-4227803933499700121L)), value); // postool_shop_department_id
		}

		/// <summary>
		/// When this is empty, both OnSaving and AssignToShop set it to "OK".
		/// </summary>
		[Column("postool_status")]
		[JsonProperty("postool_status")]
		public string postool_status
		{
			get => base.GetPropertyValue<string>((PropertyNameHash)8245914148586598862L) ?? String.Empty; // postool_status
			set => base.SetPropertyValue<string>((PropertyNameHash)8245914148586598862L, value); // postool_status
		}

		[Column("postool_supplier_id")]
		[JsonProperty("postool_supplier_id")]
		public RowIdentifier postool_supplier_id
		{
			get => base.GetPropertyValue<RowIdentifier>((PropertyNameHash)7903882152584775317L); // postool_supplier_id
			set => base.SetPropertyValue<RowIdentifier>((PropertyNameHash)7903882152584775317L, value); // postool_supplier_id
		}

		[Column("postool_ticket_action_id")]
		[JsonProperty("postool_ticket_action_id")]
		[Indexed]
		public RowIdentifier postool_ticket_action_id
		{
			get => base.GetPropertyValue<RowIdentifier>(unchecked((PropertyNameHash)(-4815139354350469780L))); // postool_ticket_action_id
			set => base.SetPropertyValue<RowIdentifier>(unchecked((PropertyNameHash)(-4815139354350469780L)), value); // postool_ticket_action_id
		}

		/// <summary>
		/// AssignToShop stamps this with UnixTimestamp.Now when the row moves to another shop.
		/// </summary>
		[Column("postool_time_delivery")]
		[JsonProperty("postool_time_delivery")]
		[JsonConverter(typeof(UnixTimestampWrittenOutConverter))]
		public UnixTimestamp postool_time_delivery
		{
			get => base.GetPropertyValue<UnixTimestamp>(unchecked((PropertyNameHash)(-8412397633252460850L))); // postool_time_delivery
			set => base.SetPropertyValue<UnixTimestamp>(unchecked((PropertyNameHash)(-8412397633252460850L)), value); // postool_time_delivery
		}

		/// <summary>
		/// AssignToShop sets this to UnixTimestamp.Epoch, and Pickup sets it to UnixTimestamp.Now.
		/// AssignToShop tests it with IsNull() to decide whether a reassignment is needed.
		/// </summary>
		[Column("postool_time_pickup")]
		[JsonProperty("postool_time_pickup")]
		[JsonConverter(typeof(UnixTimestampWrittenOutConverter))]
		public UnixTimestamp postool_time_pickup
		{
			get => base.GetPropertyValue<UnixTimestamp>((PropertyNameHash)3531538539428617366L); // postool_time_pickup
			set => base.SetPropertyValue<UnixTimestamp>((PropertyNameHash)3531538539428617366L, value); // postool_time_pickup
		}

		[Column("postool_title")]
		[JsonProperty("postool_title")]
		public string postool_title
		{
			get => base.GetPropertyValue<string>(unchecked((PropertyNameHash)(-4239626395648100341L))) ?? String.Empty; // postool_title
			set => base.SetPropertyValue<string>(unchecked((PropertyNameHash)(-4239626395648100341L)), value); // postool_title
		}

		[Column("postool_type_postool_module_id")]
		[JsonProperty("postool_type_postool_module_id")]
		public RowIdentifier postool_type_postool_module_id
		{
			get => base.GetPropertyValue<RowIdentifier>((PropertyNameHash)9187866247106104961L); // postool_type_postool_module_id
			set => base.SetPropertyValue<RowIdentifier>((PropertyNameHash)9187866247106104961L, value); // postool_type_postool_module_id
		}

		[Column("postool_type_postool_module_order")]
		[JsonProperty("postool_type_postool_module_order")]
		[JsonConverter(typeof(IntConverter))]
        public Int32 postool_type_postool_module_order
		{
			get => base.GetPropertyValue<Int32>((PropertyNameHash)3302426768101482234L); // postool_type_postool_module_order
			set => base.SetPropertyValue<Int32>((PropertyNameHash)3302426768101482234L, value); // postool_type_postool_module_order
		}

		[Column("postool_type_postool_portlayout_id")]
		[JsonProperty("postool_type_postool_portlayout_id")]
		public RowIdentifier postool_type_postool_portlayout_id
		{
			get => base.GetPropertyValue<RowIdentifier>((PropertyNameHash)6291897785798195453L); // postool_type_postool_portlayout_id
			set => base.SetPropertyValue<RowIdentifier>((PropertyNameHash)6291897785798195453L, value); // postool_type_postool_portlayout_id
		}

		[Column("postool_visit_action_id")]
		[JsonProperty("postool_visit_action_id")]
		[Indexed]
		public RowIdentifier postool_visit_action_id
		{
			get => base.GetPropertyValue<RowIdentifier>(unchecked((PropertyNameHash)(-8298334119856123324L))); // postool_visit_action_id
			set => base.SetPropertyValue<RowIdentifier>(unchecked((PropertyNameHash)(-8298334119856123324L)), value); // postool_visit_action_id
		}

		/// <summary>
		/// AssignToShop writes this id and compares against it. The GetShop lookup resolves the row
		/// it points to.
		/// </summary>
		[Column("shop_id")]
		[JsonProperty("shop_id")]
		[Indexed]
		public RowIdentifier shop_id
		{
			get => base.GetPropertyValue<RowIdentifier>(unchecked((PropertyNameHash)(-4296231602623516905L))); // shop_id
			set => base.SetPropertyValue<RowIdentifier>(unchecked((PropertyNameHash)(-4296231602623516905L)), value); // shop_id
		}

		[Column("ixdetra_order_id")]
		[JsonProperty("ixdetra_order_id")]
		public string ixdetra_order_id
		{
			get => base.GetPropertyValue<string>(unchecked((PropertyNameHash)(-5814553761803159822L))) ?? String.Empty; // ixdetra_order_id
			set => base.SetPropertyValue<string>(unchecked((PropertyNameHash)(-5814553761803159822L)), value); // ixdetra_order_id
		}

		[Column("type_postool_group")]
		[JsonProperty("type_postool_group")]
		public string type_postool_group
		{
			get => base.GetPropertyValue<string>(unchecked((PropertyNameHash)(-1852498444578027222L))) ?? String.Empty; // type_postool_group
			set => base.SetPropertyValue<string>(unchecked((PropertyNameHash)(-1852498444578027222L)), value); // type_postool_group
		}

		[Column("type_postool_id")]
		[JsonProperty("type_postool_id")]
		[Indexed]
		public RowIdentifier type_postool_id
		{
			get => base.GetPropertyValue<RowIdentifier>(unchecked((PropertyNameHash)(-1579078710655899449L))); // type_postool_id
			set => base.SetPropertyValue<RowIdentifier>(unchecked((PropertyNameHash)(-1579078710655899449L)), value); // type_postool_id
		}

		[Column("type_postool_layout_id")]
		[JsonProperty("type_postool_layout_id")]
		[Indexed]
		public RowIdentifier type_postool_layout_id
		{
			get => base.GetPropertyValue<RowIdentifier>(unchecked((PropertyNameHash)(-5520005150882786054L))); // type_postool_layout_id
			set => base.SetPropertyValue<RowIdentifier>(unchecked((PropertyNameHash)(-5520005150882786054L)), value); // type_postool_layout_id
		}

		[Column("user_id")]
		[JsonProperty("user_id")]
		public RowIdentifier user_id
		{
			get => base.GetPropertyValue<RowIdentifier>((PropertyNameHash)4697893641688686072L); // user_id
			set => base.SetPropertyValue<RowIdentifier>((PropertyNameHash)4697893641688686072L, value); // user_id
		}


		/// <summary>
		/// The division is resolved through ListDivisionService, using postool_division_id together
		/// with this model's server_id.
		/// </summary>
		public Division GetDivision()
			=> this.Wrapper.Get<ListDivisionService>().Get(this.postool_division_id, this.server_id);

        /// <summary>
        /// This fetches the parent through PostoolService.GetById on each read, without caching. An
        /// id of 0 means no parent, so the getter returns null without calling the service.
        /// </summary>
        public PostoolModel parent_postool
		{
		    get
			{
				if (this.parent_postool_id != 0)
				{
                    var service = this._wrapper.Get<Retail.PostoolService>();
                    return service.GetById(this.server_id, this.parent_postool_id);
				}
				return null;
		    }
		}

        /// <summary>
        /// When IsPassive is true, both display-name builders show the "unknown postool" label with
        /// the id instead of the type, title and serial.
        /// </summary>
        public Boolean IsPassive { get; set; }
		/// <summary>
		/// These plain auto-properties sit outside the hashed property store, and only callers set
		/// them.
		/// </summary>
		public Boolean _show_button_products { get; set; }
		public Boolean _show_button_materials { get; set; }
		public Int32? _count_products { get; set; }
		public Int32? _count_materials { get; set; }
		public String _stock_name { get; set; }


		/// <summary>
		/// The order of steps matters here. The serial and the division are fixed first, then the
		/// diagnostics are rebuilt, and then base.OnSaving runs, so the base sees the final values,
		/// including any guideline upgrade.
		/// </summary>
		public override void OnSaving()
		{
			// A null serial becomes the empty string before it is upper-cased and trimmed, so the
			// regex tests below never see null.
			postool_serial = (this.postool_serial ?? "").ToUpperInvariant().Trim();
			// Hyphens are stripped only when the serial starts with a year, a month and a day, and
			// contains nothing but digits, colons, spaces and hyphens. "2023-05-17 10:30" becomes
			// "20230517 10:30", while "2023-05-17X" keeps its hyphens because it fails the second
			// test.
			if (Regex.IsMatch(this.postool_serial, @"^(20[0-9]{2})-(01|02|03|04|05|06|07|08|09|10|11|12)-([0-3][0-9])")
				&& Regex.IsMatch(this.postool_serial, @"^[0-9: -]+$"))
			{
				postool_serial = this.postool_serial.Replace("-", "");
			}
			// When the type lookup yields null, the division becomes 0.
			postool_division_id = this.GetListTypePostool()?.type_postool_division_id ?? 0;
			if (string.IsNullOrEmpty(postool_status))
			{
				postool_status = "OK";
			}

			// Any exception from the diagnostics rebuild goes to Log.Fatal and is swallowed, so
			// the save still goes ahead. In that case postool_app_layout_diagnostics and the
			// guideline keep their earlier values.
			try
			{
				_updateLayoutDiagnostics();
			}
			catch (Exception e)
			{
				Log.Fatal(e);
			}

			// base.OnSaving runs last, after every field above has been changed.
			base.OnSaving();
		}

		/// <summary>
		/// This method rebuilds postool_app_layout_diagnostics as JSON. Each layout returned for
		/// this postool gets one entry, with per-port results for the products and materials that
		/// are not picked up. The first layout whose every port is OK, and whose guideline differs
		/// from the current one, may also upgrade postool_postool_guideline_id.
		/// </summary>
		void _updateLayoutDiagnostics()
		{
			// The query lambdas below compare against this local rather than reading the id
			// property inside the expression.
			var postool_id = id;
			// The unfiltered query selects products on this postool. The in-memory Where then
			// keeps only those whose product_time_pickup is null, so picked-up products never
			// count against a layout.
			var products = _wrapper.Get<Retail.ProductService>().GetByUnfiltered<ProductModel>(
				query => query.Where(row => row.postool_id == postool_id)).Where(row => row.product_time_pickup.IsNull()).ToImmutableArray();
			// Materials get the same treatment: they are matched on material_postool_id, and only
			// those whose material_time_pickup is null are kept.
			var materials = _wrapper.Get<Retail.MaterialService>().GetByUnfiltered<MaterialModel>(
				query => query.Where(row => row.material_postool_id == postool_id)).Where(row => row.material_time_pickup.IsNull()).ToImmutableArray();
			// Both HISTORY and CURRENT layouts are requested. The order in which the service
			// returns them decides which OK layout gets to upgrade the guideline.
			var allLayouts = _wrapper.Get<Retail.PostoolLayoutService>().GetFilteredLayouts(this, PostoolGuidelineStatus.HISTORY | PostoolGuidelineStatus.CURRENT).ToArray();

			if (allLayouts.Length == 0)
			{
				allLayouts = new PostoolLayoutModel[] { };
			}

			// This flag becomes true after the first layout whose ports are all OK, and from then
			// on it blocks any further guideline change.
			var upgradedGuideline = false;
			var diag = new List<PostoolLayoutDiagnostics>();

			foreach (var postoolLayout in allLayouts)
			{
				// The port layouts come from the current layout, so each layout is compared
				// against its own expected ports.
				var portLayouts = _wrapper.Get<Retail.PostoolLayoutPortService>().GetByPostoolLayout(postoolLayout);

				// The ports to check are the union of the ports used by the current products, by
				// the current materials and by this layout. The hash set removes duplicates, so a
				// port used by several items is diffed only once.
				var ports = products.Select(p => p.postool_port).Concat(materials.Select(p => p.material_postool_port)).Concat(portLayouts.Select(p => p.postool_layout_port_postool_port)).ToImmutableHashSet();

				var allOk = true;

				var d = new PostoolLayoutDiagnostics();
				diag.Add(d);

				// Named ports are sorted first, in order, and the empty port name comes last. For
				// example, {"", "B", "A"} is visited as "A", "B", "".
				foreach (var port in ports.OrderBy(p => p.Length == 0 ? 2 : 1).ThenBy(p => p))
				{
					// These are the actual products on this port, plus every type alternative that
					// the layout's port entries allow.
					var pproducts = products.Where(p => p.postool_port == port).ToImmutableArray();
					var ppl = portLayouts.Where(p => p.postool_layout_port_postool_port == port).SelectMany(p => p.GetTypeProductAlternatives()).ToImmutableArray();

					// The same pairing of actual items against expected alternatives is repeated
					// for materials.
					var pmaterials = materials.Where(p => p.material_postool_port == port).ToImmutableArray();
					var ppl2 = portLayouts.Where(p => p.postool_layout_port_postool_port == port).SelectMany(p => p.GetTypeMaterialAlternatives()).ToImmutableArray();

					var pOut = new PostoolLayoutPortDiagnostics();
					// Each distinct port gets its own entry in the layout's Ports dictionary,
					// keyed by the port name.
					d.Ports[port] = pOut;

					// DiffProducts and DiffMaterials return pairs of an expected alternative and
					// an actual item, either of which may be null. The pairs are split into a
					// notMatched list and an extra list.
					_wrapper.Get<Retail.PostoolLayoutPortService>().DiffProducts(pproducts, ppl, out var notMatched, out var extraProducts);
					_wrapper.Get<Retail.PostoolLayoutPortService>().DiffMaterials(pmaterials, ppl2, out var notMatched2, out var extraMaterials);

					// Pairs from notMatched are recorded with IsResolved = true, and pairs from
					// the extra lists with IsResolved = false. A null side of a pair becomes a
					// null Expected or Actual in the JSON.
					foreach (var (p, q) in notMatched)
					{
						pOut.Products.Add(new PostoolLayoutPortDiagnosticsProduct { IsResolved = true, Actual = q != null ? new PostoolLayoutPortDiagnosticsActual { Id = q.id, TypeId = q.type_product_id } : null, Expected = p != null ? new PostoolLayoutPortDiagnosticsExpected { TypeIds = p.GetTypeProductIds().AsEnumerable().ToList(), IsOptional = p.IsOptional, IsMultiple = p.IsMultiple } : null });
					}
					foreach (var (p, q) in extraProducts)
					{
						pOut.Products.Add(new PostoolLayoutPortDiagnosticsProduct { IsResolved = false, Actual = q != null ? new PostoolLayoutPortDiagnosticsActual { Id = q.id, TypeId = q.type_product_id } : null, Expected = p != null ? new PostoolLayoutPortDiagnosticsExpected { TypeIds = p.GetTypeProductIds().AsEnumerable().ToList(), IsOptional = p.IsOptional, IsMultiple = p.IsMultiple } : null });
					}
					foreach (var (p, q) in notMatched2)
					{
						pOut.Materials.Add(new PostoolLayoutPortDiagnosticsMaterial { IsResolved = true, Actual = q != null ? new PostoolLayoutPortDiagnosticsActual { Id = q.id, TypeId = q.material_type_material_id } : null, Expected = p != null ? new PostoolLayoutPortDiagnosticsExpected { TypeIds = p.GetTypeMaterialIds().AsEnumerable().ToList(), IsOptional = p.IsOptional, IsMultiple = p.IsMultiple } : null });
					}
					foreach (var (p, q) in extraMaterials)
					{
						pOut.Materials.Add(new PostoolLayoutPortDiagnosticsMaterial { IsResolved = false, Actual = q != null ? new PostoolLayoutPortDiagnosticsActual { Id = q.id, TypeId = q.material_type_material_id } : null, Expected = p != null ? new PostoolLayoutPortDiagnosticsExpected { TypeIds = p.GetTypeMaterialIds().AsEnumerable().ToList(), IsOptional = p.IsOptional, IsMultiple = p.IsMultiple } : null });
					}

					// A port's products are OK when there are no extra entries, or when every
					// extra entry has an expected side marked optional. An extra whose expected
					// side is null makes the port fail. For example, one required extra gives
					// false, while two optional extras give true.
					var optionalPProductsAreOk = extraProducts.Length == 0 || extraProducts.All(m => m.Item1?.IsOptional ?? false);
					var optionalPMaterialsAreOk = extraMaterials.Length == 0 || extraMaterials.All(m => m.Item1?.IsOptional ?? false);

					pOut.AreProductsOk = optionalPProductsAreOk;
					pOut.AreMaterialsOk = optionalPMaterialsAreOk;

					var isPortOk = optionalPProductsAreOk && optionalPMaterialsAreOk;
					// allOk is the AND across all ports, so one failing port fails the whole
					// layout. A layout with no ports at all stays OK.
					allOk &= isPortOk;
				}

				d.IsOk = allOk;
				// These values copy the layout's identifying ids and group into the diagnostics
				// entry.
				d.type_postool_layout_id = (long?)postoolLayout?.postool_layout_type_postool_layout_id;
				d.postool_layout_id = (long?)postoolLayout?.id;
				d.postool_guideline_id = (long?)postoolLayout?.postool_guideline_id;
				d.postool_layout_sis_id = (long?)postoolLayout?.postool_layout_sis_id;
				d.postool_layout_group = postoolLayout?.postool_layout_group;

				// The guideline is upgraded only when all of these hold: no earlier layout was
				// fully OK, this layout is OK, it has port layouts, and its guideline differs from
				// the current one.
				if (!upgradedGuideline && allOk && postoolLayout != null && portLayouts.Count != 0 && postool_postool_guideline_id != postoolLayout.postool_guideline_id)
				{
					// Log.Mail reports the move with both guideline ids. It runs before the
					// assignment, so the message still shows the old id.
					Log.Mail($"Upgraded postool to guideline {postoolLayout.postool_guideline_id} from {postool_postool_guideline_id}");
					postool_postool_guideline_id = postoolLayout.postool_guideline_id;
				}

				// Any fully OK layout closes the upgrade window, even one that did not upgrade
				// itself. For example: L1 fails; L2 is OK with guideline 7 while the current
				// guideline is 5, so it upgrades to 7; L3 is OK with guideline 9 but is skipped.
				upgradedGuideline |= allOk;
			}

			// The whole diagnostics list is serialized and replaces the previous value. With no
			// layouts, an empty list is serialized.
			postool_app_layout_diagnostics = diag.ToJson();
		}

		/// <summary>
		/// The base save finishes first, and only then are the children picked up. Each child
		/// therefore sees this row already saved.
		/// </summary>
		public override async Task OnSavedAsync()
		{
			await base.OnSavedAsync();
            if (_is_pickup_children_queued)
			{
				// The flag is cleared before the loop so that saving this same instance again does
				// not repeat the cascade.
				this._is_pickup_children_queued = false;
                // Children are the rows whose parent_postool_id equals this id. Each child's
                // Pickup sets that child's own flag, so its SaveAsync cascades down to its own
                // children in turn.
                var postools = _wrapper.Get<PostoolService>().GetBy(o => o.parent_postool_id == this.id);
				foreach (var postool in postools)
				{
					postool.Pickup();
					await postool.SaveAsync();
				}
			}
		}

		/// <summary>
		/// This builds the long label as the type's long label, then " - title" when the type has
		/// titles and the title is set, then the serial or id in brackets. For example, "Label -
		/// Title [ABC123]", or "Label [#42]" when there is no serial.
		/// </summary>
		protected override string _getDisplayNameLong()
		{
			// An id of 0 always gets the translated shop-owned label, whatever the other fields
			// hold.
			if (this.id == 0)
			{
				return "#shop-owned postool".Translate();
			}
			if (this.IsPassive)
			{
				return "#unknown postool".Translate() + " (" + this.id.ToString() + ")";
			}

		    var s = new StringBuilder();
		    var item = GetListTypePostool();
		    if (item != null)
		    {
		        s.Append(item.ToLabelLong());

		        // The title is appended only when the type's type_postool_has_title is non-zero
		        // and postool_title is not empty.
		        if (item.type_postool_has_title != 0 && !string.IsNullOrEmpty(postool_title))
		        {
		            s.Append(" - ");
		            s.Append(this.postool_title);
		        }
		    }
            // A serial that is empty or only whitespace falls back to the row id, prefixed with
            // "#".
            if (!string.IsNullOrWhiteSpace(postool_serial))
			{
				s.Append(" [");
				s.Append(this.postool_serial);
				s.Append("]");
			}
			else
			{
				s.Append(" [#");
				s.Append(this.id);
				s.Append("]");
			}
            return s.ToString();
        }
		/// <summary>
		/// This mirrors _getDisplayNameLong, but uses the type's ToLabelShort for the first part.
		/// </summary>
		protected override string _getDisplayNameShort()
		{
			if (this.id == 0)
			{
				return "#shop-owned postool".Translate();
			}
			if (this.IsPassive)
			{
				return "#unknown postool".Translate() + " (" + this.id.ToString() + ")";
			}

			var s = new StringBuilder();
		    var item = GetListTypePostool();
		    if (item != null)
		    {
		        s.Append(item.ToLabelShort());

                if (item.type_postool_has_title != 0 && !string.IsNullOrEmpty(postool_title))
		        {
		            s.Append(" - ");
		            s.Append(this.postool_title);
		        }
		    }
            if (!string.IsNullOrWhiteSpace(postool_serial))
			{
				s.Append(" [");
				s.Append(this.postool_serial);
				s.Append("]");
			}
			else
			{
				s.Append(" [#");
				s.Append(this.id);
				s.Append("]");
			}
            return s.ToString();
        }

		// kann man dann so holen
		public Dictionary<string, string> GetPostoolLocationParts()
		{
			// The location is split on commas, and each trimmed, non-empty part becomes one key
			// and value pair. For example, "Floor: 2, Aisle 5, Zone" yields Floor→2, Aisle→5 and
			// Zone→"". ToDictionarySafe builds the result, so how duplicate keys are handled is up
			// to that method.
			return (postool_location ?? string.Empty).Split(',', StringSplitOptions.None)
				   .Select(p => p.Trim())
				   .Where(p => !string.IsNullOrEmpty(p))
				   .Select(p =>
				   {
					   List<string> parts;
					   // A part containing a colon is split at its first colon, and any other part
					   // at its first space. RemoveEmptyEntries means ": x" yields the key "x"
					   // with an empty value, and a missing value is padded with "".
					   if (p.Contains(":"))
					   {
						   parts = p.Split(new[] { ':' }, 2, StringSplitOptions.RemoveEmptyEntries).Select(e => e.Trim()).ToList();
					   }
					   else
					   {
						   parts = p.Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries).Select(e => e.Trim()).ToList();
					   }
					   while (parts.Count < 2) parts.Add(string.Empty);
					   return (key: parts[0], value: parts[1]);
				   })
				   .ToDictionarySafe(p => p.key, p => p.value);
		}
		// kann man dann so setzen
		public void SetPostoolLocationParts(Dictionary<string, string> value)
		{
			// Entries with empty values are dropped, so such keys vanish on a round trip. A key
			// containing a space is written as "Key: Value" and any other key as "Key Value",
			// which lets the parser recover multi-word keys. For example, {Floor→2, Shelf area→B}
			// becomes "Floor 2, Shelf area: B".
			this.postool_location = value
				.Where(p => !string.IsNullOrEmpty(p.Value))
				.Select(p => p.Key.Contains(" ") ? $"{p.Key}: {p.Value}" : $"{p.Key} {p.Value}").Join(", ");
		}

		/// <summary>
		/// This returns String.Empty when the key is not present, so callers never get null back.
		/// </summary>
		public string GetPostoolLocationPart(string type)
		{
			if (GetPostoolLocationParts().TryGetValue(type, out var ret)) return ret;
			return string.Empty;
		}
		/// <summary>
		/// The location is reparsed, one key is replaced, and the whole string is rewritten.
		/// Setting a value to "" removes that key, because SetPostoolLocationParts drops empty
		/// values.
		/// </summary>
		public void SetPostoolLocationPart(string type, string value)
		{
			var parts = GetPostoolLocationParts();
			parts[type] = value;
			SetPostoolLocationParts(parts);
		}

		/// <summary>
		/// A null shop leaves the model unchanged.
		/// </summary>
		public void AssignToShop(ShopModel shop)
		{
			if (shop == null)
			{
				return;
			}

			// When the row has not been picked up and already belongs to this shop, there is
			// nothing to change, so the method returns early.
			if (this.postool_time_pickup.IsNull() && this.shop_id == shop?.id)
			{
				return;
			}

			this.shop_id = shop.id;
			this.postool_time_delivery = UnixTimestamp.Now;
			this.postool_time_pickup = UnixTimestamp.Epoch;

			// The user id is taken from the current user's user_ids, indexed by the shop's
			// server_id.
			this.user_id = this._wrapper.AuthenticationDetails.CurrentUser.user_ids[() => shop.server_id];
			// postool infos
			this.type_postool_layout_id = 0;
			this.parent_postool_id = 0;
			this.postool_type_postool_portlayout_id = 0;
			this.postool_shop_department_id = 0;
			this.postool_placement_entrance = 0;
			this.postool_placement_escalator = 0;
			this.postool_placement_mainfloor = 0;
			this.postool_shop_asset_guid = string.Empty;
			this.postool_location = string.Empty;
			this.postool_is_module = 0;
			this.postool_type_postool_module_id = 0;
			this.postool_type_postool_module_order = 0;
			if (string.IsNullOrEmpty(this.postool_status))
			{
				this.postool_status = "OK";
			}

			// meta
			this._is_pickup_unsynced = 1;
		}

		/// <summary>
		/// Pickup only changes the in-memory model. The children are picked up only later, when
		/// this instance's SaveAsync reaches OnSavedAsync.
		/// </summary>
		public void Pickup()
		{
			this.postool_time_pickup = UnixTimestamp.Now;
			this._is_pickup_unsynced = 1;
			this._is_pickup_children_queued = true;
		}

		/// <summary>
		/// Validation is delegated to the type row. When no type is found, every serial counts as
		/// valid.
		/// </summary>
		public Boolean IsSerialValid(String value)
			=> this.GetListTypePostool()?.IsSerialValid(value) ?? true;
		/// <summary>
		/// This checks the stored postool_serial, which OnSaving has already upper-cased and
		/// trimmed.
		/// </summary>
		public Boolean IsSerialValid()
			=> IsSerialValid(this.postool_serial);

		/// <summary>
		/// The diagnostics classes use OptIn serialization, so only members marked with
		/// JsonProperty appear in postool_app_layout_diagnostics. There is one entry per layout,
		/// and it holds the layout ids, the overall result and a map of per-port results.
		/// </summary>
		[JsonObject(memberSerialization: MemberSerialization.OptIn)]
		public class PostoolLayoutDiagnostics
		{
			[JsonProperty("postool_layout_id")]
			public Int64? postool_layout_id { get; set; }

			[JsonProperty("type_postool_layout_id")]
			public Int64? type_postool_layout_id { get; set; }

			[JsonProperty("postool_guideline_id")]
			public Int64? postool_guideline_id { get; set; }

			[JsonProperty("postool_layout_sis_id")]
			public Int64? postool_layout_sis_id { get; set; }

			[JsonProperty("postool_layout_group")]
			public String postool_layout_group { get; set; }

			[JsonProperty("is_ok")]
			public Boolean IsOk { get; set; }

			/// <summary>
			/// The port name is the dictionary key. The dictionary is created here and has no
			/// setter, so entries can only be added to it.
			/// </summary>
			[JsonProperty("ports")]
			public Dictionary<String, PostoolLayoutPortDiagnostics> Ports { get; } = new Dictionary<string, PostoolLayoutPortDiagnostics>();
		}
		[JsonObject(memberSerialization: MemberSerialization.OptIn)]
		public class PostoolLayoutPortDiagnostics
		{
			/// <summary>
			/// These two flags hold the optional-extras tests for products and materials on this
			/// port.
			/// </summary>
			[JsonProperty("are_products_ok")]
			public Boolean AreProductsOk { get; set; }

			[JsonProperty("are_materials_ok")]
			public Boolean AreMaterialsOk { get; set; }

			[JsonProperty("products")]
			public List<PostoolLayoutPortDiagnosticsProduct> Products { get; } = new List<PostoolLayoutPortDiagnosticsProduct>();
			[JsonProperty("materials")]
			public List<PostoolLayoutPortDiagnosticsMaterial> Materials { get; } = new List<PostoolLayoutPortDiagnosticsMaterial>();
		}

		[JsonObject(memberSerialization: MemberSerialization.OptIn)]
		public class PostoolLayoutPortDiagnosticsProduct
		{
			/// <summary>
			/// This is true for pairs that came from the notMatched lists and false for pairs from
			/// the extra lists.
			/// </summary>
			[JsonProperty("is_resolved")]
			public Boolean IsResolved { get; set; }

			[JsonProperty("expected")]
			public PostoolLayoutPortDiagnosticsExpected Expected { get; set; }
			[JsonProperty("actual")]
			public PostoolLayoutPortDiagnosticsActual Actual { get; set; }
		}
		[JsonObject(memberSerialization: MemberSerialization.OptIn)]
		public class PostoolLayoutPortDiagnosticsMaterial
		{
			[JsonProperty("is_resolved")]
			public Boolean IsResolved { get; set; }

			/// <summary>
			/// Either side may be null when DiffMaterials produced a pair without an expected entry
			/// or without an actual item.
			/// </summary>
			[JsonProperty("expected")]
			public PostoolLayoutPortDiagnosticsExpected Expected { get; set; }
			[JsonProperty("actual")]
			public PostoolLayoutPortDiagnosticsActual Actual { get; set; }

		}
		[JsonObject(memberSerialization: MemberSerialization.OptIn)]
		public class PostoolLayoutPortDiagnosticsExpected
		{
			/// <summary>
			/// These values are copied from the layout's port alternative. IsOptional is the
			/// property that the port OK tests check for extra entries.
			/// </summary>
			[JsonProperty("is_optional")]
			public Boolean IsOptional { get; set; }
			[JsonProperty("is_multiple")]
			public Boolean IsMultiple { get; set; }
			/// <summary>
			/// The allowed type ids come from GetTypeProductIds or GetTypeMaterialIds on the
			/// expected alternative.
			/// </summary>
			[JsonProperty("type_ids")]
			public List<RowIdentifier> TypeIds { get; set; } = new List<RowIdentifier>();
		}
		[JsonObject(memberSerialization: MemberSerialization.OptIn)]
		public class PostoolLayoutPortDiagnosticsActual
		{
			/// <summary>
			/// This holds the actual item's row id and its type id: type_product_id for products,
			/// and material_type_material_id for materials.
			/// </summary>
			[JsonProperty("type_id")]
			public RowIdentifier TypeId { get; set; }
			[JsonProperty("id")]
			public RowIdentifier Id { get; set; }
		}
    }
}
