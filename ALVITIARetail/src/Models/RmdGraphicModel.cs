/*
 * Holds one rmd_graphic row: naming, grouping, size, license-end, file and foreign-key columns,
 * each stored through the base Model's GetPropertyValue and SetPropertyValue. Relation getters
 * turn the stored identifiers into models through GetRelated. GetDivision and GetDivisionCluster
 * instead fetch division objects from services resolved through Wrapper, scoped by this row's
 * server_id. Both display-name overrides build text from these pieces. The long form adds the
 * division title and group prefixes, and both forms prefer the linked theme's name and append the
 * size only when width and height are both positive.
 */
namespace ALVITIA.Models
{
    using ALVITIA.DatabaseSchema;
    using ALVITIA.Framework;
    using ALVITIA.Standard;
    using ALVITIA.Standard.Attributes;
    using ALVITIA.Standard.JsonConverters;
    using Newtonsoft.Json;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;

    /// <summary>
    /// TABLE_NAME is also passed by RmdGraphicTable's constructor, so the attribute and the schema
    /// mapping always name the same table.
    /// </summary>
    [Table(RmdGraphicModel.TABLE_NAME)]
    public sealed class RmdGraphicModel : Model<RmdGraphicTable>
    {
//! Class:		RmdGraphicModel
		public const string TABLE_NAME = "rmd_graphic";

#region Protected methods

        /// <summary>
        /// Builds "division - group - subgroup - name (WxH)". For example, division title North,
        /// group Front, an empty subgroup, no linked theme, name Poster, width 100 and height 50
        /// give "North - Front - Poster (100x50)". The name part is the linked theme's name when
        /// GetRmdTheme finds a theme with a non-null name, otherwise rmd_graphic_name.
        /// </summary>
        protected override string _getDisplayNameLong()
        {
//! Function:	_getDisplayNameLong
//! Purpose:	Converts the RmdGraphic to it's long display name
			
			StringBuilder theResult = new StringBuilder();
			
			// -- PART 1: The division
			Division theDivision = GetDivision();
			// The title comes from the service lookup in GetDivision, not from GetListDivision. It
			// is appended unconditionally, together with its separator.
			theResult.Append(theDivision.division_title);
			theResult.Append(" - ");
			
			// -- PART 2: The Group
			if (false == string.IsNullOrEmpty(rmd_graphic_group))
			{
				// The string getters return string.Empty in place of null, so the IsNullOrEmpty
				// check above skips only a blank group. A skipped group drops its " - " separator
				// with it.
				theResult.Append(rmd_graphic_group);
				theResult.Append(" - ");
			}
			
			// -- PART 3: The Group-Sub
			if (false == string.IsNullOrEmpty(rmd_graphic_group_sub))
			{
				// Same rule for the subgroup. When both group and subgroup are blank, the division
				// separator leads straight into the name.
				theResult.Append(rmd_graphic_group_sub);
				theResult.Append(" - ");
			}
			
			// -- PART 4: The Name
			theResult.Append(GetRmdTheme()?.rmd_theme_name ?? rmd_graphic_name ?? string.Empty);
			
			// -- PART 5: The dimensions
			if (rmd_graphic_width.GetValueOrDefault() > 0 && rmd_graphic_height.GetValueOrDefault() > 0)
			{
				// GetValueOrDefault turns a null width or height into 0, so both must be set and
				// above zero; width 120 with a null height adds no suffix. StringBuilder formats
				// the boxed doubles with the current culture, so 1.5 can print as 1,5.
				theResult.Append(" (");
				theResult.Append(rmd_graphic_width);
				theResult.Append("x");
				theResult.Append(rmd_graphic_height);
				theResult.Append(")");
			}
			
            return theResult.ToString();
        }
        /// <summary>
        /// The short form is the long form without the division and group prefixes. It is the theme
        /// name or rmd_graphic_name plus the same size suffix, for example "Poster (100x50)".
        /// </summary>
        protected override string _getDisplayNameShort()
        {
//! Function:	_getDisplayNameShort
//! Purpose:	Converts the RmdGraphic to it's short display name
            
            StringBuilder theResult = new StringBuilder();
			
			// -- PART 1: The Name
			theResult.Append(GetRmdTheme()?.rmd_theme_name ?? rmd_graphic_name ?? string.Empty);
			
			// -- PART 2: The dimensions
			if (rmd_graphic_width.GetValueOrDefault() > 0 && rmd_graphic_height.GetValueOrDefault() > 0)
			{
				// Same guard as the long form: a zero, negative or null dimension leaves the name
				// without a size.
				theResult.Append(" (");
				theResult.Append(rmd_graphic_width);
				theResult.Append("x");
				theResult.Append(rmd_graphic_height);
				theResult.Append(")");
			}
			
            return theResult.ToString();
        }

#endregion
#region Public methods

        /// <summary>
        /// Looks up the ListDivisionModel for rmd_graphic_division_id. A null list and an empty
        /// list both give null, and any matches after the first are ignored.
        /// </summary>
        public ListDivisionModel GetListDivision()
        {
//! Function: 	GetListDivision
            IReadOnlyList<ListDivisionModel> theListDivisionModels = GetRelated<ListDivisionModel>(rmd_graphic_division_id);
			
			if (null == theListDivisionModels)
			{
				return null;
			}
			
			return theListDivisionModels.FirstOrDefault();
        }
        /// <summary>
        /// Same pattern, keyed by rmd_graphic_division_cluster_id.
        /// </summary>
        public ListDivisionClusterModel GetListDivisionCluster()
        {
//! Function: 	GetListDivisionCluster
            IReadOnlyList<ListDivisionClusterModel> theListDivisionClusterModels = GetRelated<ListDivisionClusterModel>(rmd_graphic_division_cluster_id);
			
			if (null == theListDivisionClusterModels)
			{
				return null;
			}
			
			return theListDivisionClusterModels.FirstOrDefault();
        }
        /// <summary>
        /// Both display-name builders call this, so a theme lookup runs every time a display name
        /// is built.
        /// </summary>
        public RmdThemeModel GetRmdTheme()
        {
//! Function: 	GetRmdTheme
            IReadOnlyList<RmdThemeModel> theRmdThemeModels = GetRelated<RmdThemeModel>(rmd_graphic_rmd_theme_id);
			
			if (null == theRmdThemeModels)
			{
				return null;
			}
			
			return theRmdThemeModels.FirstOrDefault();
        }
        /// <summary>
        /// The space, material and space-type getters below repeat the same null-or-first handling,
        /// each keyed by its own id column.
        /// </summary>
        public RmdSpaceModel GetRmdSpace()
        {
//! Function: 	GetRmdSpace
            IReadOnlyList<RmdSpaceModel> theRmdSpaceModels = GetRelated<RmdSpaceModel>(rmd_graphic_rmd_space_id);
			
			if (null == theRmdSpaceModels)
			{
				return null;
			}
			
			return theRmdSpaceModels.FirstOrDefault();
        }
        public ListTypeMaterialModel GetListTypeMaterial()
        {
//! Function: 	GetListTypeMaterial
            IReadOnlyList<ListTypeMaterialModel> theListTypeMaterialModels = GetRelated<ListTypeMaterialModel>(rmd_graphic_type_material_id);
			
			if (null == theListTypeMaterialModels)
			{
				return null;
			}
			
			return theListTypeMaterialModels.FirstOrDefault();
        }
        public ListTypeRmdSpaceModel GetListTypeRmdSpace()
        {
//! Function: 	GetListTypeRmdSpace
            IReadOnlyList<ListTypeRmdSpaceModel> theListTypeRmdSpaceModels = GetRelated<ListTypeRmdSpaceModel>(rmd_graphic_type_rmd_space_id);
			
			if (null == theListTypeRmdSpaceModels)
			{
				return null;
			}
			
			return theListTypeRmdSpaceModels.FirstOrDefault();
        }


        /// <summary>
        /// Unlike GetListDivision, this resolves ListDivisionService from Wrapper and passes this
        /// row's server_id along with the division id. It returns the service's Division object,
        /// and _getDisplayNameLong reads division_title from it.
        /// </summary>
        public Division GetDivision()
        {
//! Function:   GetDivision
//! Purpose:    Gets the division that this RMD graphics belong in
            RowIdentifier idDivision = this.rmd_graphic_division_id;
            Division theResult = Wrapper.Get<ListDivisionService>().Get(idDivision, this.server_id);
            return theResult;
        }
        /// <summary>
        /// Same service-based lookup for the cluster, keyed by rmd_graphic_division_cluster_id and
        /// server_id.
        /// </summary>
        public DivisionCluster GetDivisionCluster()
        {
//! Function:   GetDivisionCluster
//! Purpose:    Gets the division-cluster that this RMD graphics belong in
            RowIdentifier idDivisionCluster = this.rmd_graphic_division_cluster_id;
            DivisionCluster theResult = Wrapper.Get<ListDivisionClusterService>().Get(idDivisionCluster, this.server_id);
            return theResult;
        }
        
#endregion
#region Constructors

        /// <summary>
        /// This private parameterless constructor hands the base a ModelParameters with only the
        /// default creation mode set.
        /// </summary>
        RmdGraphicModel()
            : base(new ModelParameters { Mode = default(ModelCreationMode) })
		{ }

        public RmdGraphicModel(ModelParameters parameters)
            : base(parameters)
        { }

        /// <summary>
        /// Json.NET calls this private constructor with the payload's server_id and id, which marks
        /// the model as FROM_COMMS_WITH_SERVER_ID. It then sets the other JsonProperty members
        /// through their setters.
        /// </summary>
        [JsonConstructor]
		RmdGraphicModel([JsonProperty] ServerIdentifier server_id,
						[JsonProperty] RowIdentifier id)
            : base(new ModelParameters { Mode = ModelCreationMode.FROM_COMMS_WITH_SERVER_ID, server_id = server_id, id = id })
        { }

#endregion
#region DB Properties

        [Column("rmd_graphic_bg_color")]
        [JsonProperty("rmd_graphic_bg_color")]
        public string rmd_graphic_bg_color
        {
            // The string getters replace a stored null with string.Empty, so callers never get
            // null from these columns. The setters store whatever value is passed, null included.
            get { return GetPropertyValue<string>(PropertyNameHash._27BF83D41EDA92E4) ?? string.Empty; }
            set { SetPropertyValue<string>(PropertyNameHash._27BF83D41EDA92E4, value); }
        }
        [Column("rmd_graphic_division_cluster_id")]
        [JsonProperty("rmd_graphic_division_cluster_id")]
        public RowIdentifier rmd_graphic_division_cluster_id
        {
            get { return GetPropertyValue<RowIdentifier>(PropertyNameHash._BE1ACC786BBC9C94); }
            set { SetPropertyValue<RowIdentifier>(PropertyNameHash._BE1ACC786BBC9C94, value); }
        }
        [Column("rmd_graphic_division_id")]
        [JsonProperty("rmd_graphic_division_id")]
        public RowIdentifier rmd_graphic_division_id
        {
            get { return GetPropertyValue<RowIdentifier>(PropertyNameHash._F562CB661DBCFB10); }
            set { SetPropertyValue<RowIdentifier>(PropertyNameHash._F562CB661DBCFB10, value); }
        }
        [Column("rmd_graphic_file_guid")]
        [JsonProperty("rmd_graphic_file_guid")]
        public string rmd_graphic_file_guid
        {
            get { return GetPropertyValue<string>(PropertyNameHash._74F3FF6BEF93CC9E) ?? string.Empty; }
            set { SetPropertyValue<string>(PropertyNameHash._74F3FF6BEF93CC9E, value); }
        }
        [Column("rmd_graphic_group")]
        [JsonProperty("rmd_graphic_group")]
        public string rmd_graphic_group
        {
            get { return GetPropertyValue<string>(PropertyNameHash._2A45F476D42EBEA0) ?? string.Empty; }
            set { SetPropertyValue<string>(PropertyNameHash._2A45F476D42EBEA0, value); }
        }
        [Column("rmd_graphic_group_sub")]
        [JsonProperty("rmd_graphic_group_sub")]
        public string rmd_graphic_group_sub
        {
            get { return GetPropertyValue<string>(PropertyNameHash._59B4D034E2F31C93) ?? string.Empty; }
            set { SetPropertyValue<string>(PropertyNameHash._59B4D034E2F31C93, value); }
        }
        [Column("rmd_graphic_height")]
        [JsonProperty("rmd_graphic_height")]
        [JsonConverter(typeof(NullableDoubleConverter))]
        public double? rmd_graphic_height
        {
            // Size columns are nullable doubles serialized through NullableDoubleConverter. The
            // display-name size check treats null like 0.
            get { return GetPropertyValue<double?>(PropertyNameHash._D40DA4EB5212EDC4); }
            set { SetPropertyValue<double?>(PropertyNameHash._D40DA4EB5212EDC4, value); }
        }
        [Column("rmd_graphic_height_sight")]
        [JsonProperty("rmd_graphic_height_sight")]
        [JsonConverter(typeof(NullableDoubleConverter))]
        public double? rmd_graphic_height_sight
        {
            get { return GetPropertyValue<double?>(PropertyNameHash._A22A302D7B4F4F14); }
            set { SetPropertyValue<double?>(PropertyNameHash._A22A302D7B4F4F14, value); }
        }
        [Column("rmd_graphic_license_date_end")]
        [JsonProperty("rmd_graphic_license_date_end")]
        [JsonConverter(typeof(UnixTimestampWrittenOutConverter))]
        public UnixTimestamp rmd_graphic_license_date_end
        {
            // UnixTimestampWrittenOutConverter handles the license end date's JSON form.
            get { return GetPropertyValue<UnixTimestamp>(PropertyNameHash._52C26E7917D93CC9); }
            set { SetPropertyValue<UnixTimestamp>(PropertyNameHash._52C26E7917D93CC9, value); }
        }
        [Column("rmd_graphic_name")]
        [JsonProperty("rmd_graphic_name")]
        public string rmd_graphic_name
        {
            // rmd_graphic_name is the display-name fallback used when no linked theme name is
            // available.
            get { return GetPropertyValue<string>(PropertyNameHash._ECE1B85F3433679C) ?? string.Empty; }
            set { SetPropertyValue<string>(PropertyNameHash._ECE1B85F3433679C, value); }
        }
        [Column("rmd_graphic_name_short")]
        [JsonProperty("rmd_graphic_name_short")]
        public string rmd_graphic_name_short
        {
            get { return GetPropertyValue<string>(PropertyNameHash._201A1D7D9A0734B6) ?? string.Empty; }
            set { SetPropertyValue<string>(PropertyNameHash._201A1D7D9A0734B6, value); }
        }
        [Column("rmd_graphic_name_suffix")]
        [JsonProperty("rmd_graphic_name_suffix")]
        public string rmd_graphic_name_suffix
        {
            get { return GetPropertyValue<string>(PropertyNameHash._30858D8A166B72A9) ?? string.Empty; }
            set { SetPropertyValue<string>(PropertyNameHash._30858D8A166B72A9, value); }
        }
        [Column("rmd_graphic_opendata_filename")]
        [JsonProperty("rmd_graphic_opendata_filename")]
        public string rmd_graphic_opendata_filename
        {
            get { return GetPropertyValue<string>(PropertyNameHash._17F46037B9C9D57A) ?? string.Empty; }
            set { SetPropertyValue<string>(PropertyNameHash._17F46037B9C9D57A, value); }
        }
        [Column("rmd_graphic_rmd_space_id")]
        [JsonProperty("rmd_graphic_rmd_space_id")]
        public RowIdentifier rmd_graphic_rmd_space_id
        {
            get { return GetPropertyValue<RowIdentifier>(PropertyNameHash._2CC1C78F2DAA8A88); }
            set { SetPropertyValue<RowIdentifier>(PropertyNameHash._2CC1C78F2DAA8A88, value); }
        }
        [Column("rmd_graphic_rmd_theme_id")]
        [JsonProperty("rmd_graphic_rmd_theme_id")]
        public RowIdentifier rmd_graphic_rmd_theme_id
        {
            // This id drives GetRmdTheme, whose theme name takes precedence over rmd_graphic_name
            // in both display names.
            get { return GetPropertyValue<RowIdentifier>(PropertyNameHash._C4B2E0E44DD85264); }
            set { SetPropertyValue<RowIdentifier>(PropertyNameHash._C4B2E0E44DD85264, value); }
        }
        [Column("rmd_graphic_source")]
        [JsonProperty("rmd_graphic_source")]
        public string rmd_graphic_source
        {
            get { return GetPropertyValue<string>(PropertyNameHash._0B3858C65DA335E7) ?? string.Empty; }
            set { SetPropertyValue<string>(PropertyNameHash._0B3858C65DA335E7, value); }
        }
        [Column("rmd_graphic_status")]
        [JsonProperty("rmd_graphic_status")]
        public string rmd_graphic_status
        {
            get { return GetPropertyValue<string>(PropertyNameHash._6EAD947A2D5CC892) ?? string.Empty; }
            set { SetPropertyValue<string>(PropertyNameHash._6EAD947A2D5CC892, value); }
        }
        [Column("rmd_graphic_tagging")]
        [JsonProperty("rmd_graphic_tagging")]
        public string rmd_graphic_tagging
        {
            get { return GetPropertyValue<string>(PropertyNameHash._47D8F70BEB23F7BD) ?? string.Empty; }
            set { SetPropertyValue<string>(PropertyNameHash._47D8F70BEB23F7BD, value); }
        }
        [Column("rmd_graphic_type_material_id")]
        [JsonProperty("rmd_graphic_type_material_id")]
        public RowIdentifier rmd_graphic_type_material_id
        {
            get { return GetPropertyValue<RowIdentifier>(PropertyNameHash._7DDB554964F8A0DE); }
            set { SetPropertyValue<RowIdentifier>(PropertyNameHash._7DDB554964F8A0DE, value); }
        }
        [Column("rmd_graphic_type_postool_ids")]
        [JsonProperty("rmd_graphic_type_postool_ids")]
        public string rmd_graphic_type_postool_ids
        {
            get { return GetPropertyValue<string>(PropertyNameHash._5CF0781D77A33C57) ?? string.Empty; }
            set { SetPropertyValue<string>(PropertyNameHash._5CF0781D77A33C57, value); }
        }
        [Column("rmd_graphic_type_rmd_space_id")]
        [JsonProperty("rmd_graphic_type_rmd_space_id")]
        public RowIdentifier rmd_graphic_type_rmd_space_id
        {
            get { return GetPropertyValue<RowIdentifier>(PropertyNameHash._BCC04393F7EDBA58); }
            set { SetPropertyValue<RowIdentifier>(PropertyNameHash._BCC04393F7EDBA58, value); }
        }
        [Column("rmd_graphic_width")]
        [JsonProperty("rmd_graphic_width")]
        [JsonConverter(typeof(NullableDoubleConverter))]
        public double? rmd_graphic_width
        {
            get { return GetPropertyValue<double?>(PropertyNameHash._55D1B4B8555C63C9); }
            set { SetPropertyValue<double?>(PropertyNameHash._55D1B4B8555C63C9, value); }
        }
        [Column("rmd_graphic_width_sight")]
        [JsonProperty("rmd_graphic_width_sight")]
        [JsonConverter(typeof(NullableDoubleConverter))]
        public double? rmd_graphic_width_sight
        {
            get { return GetPropertyValue<double?>(NameOf.rmd_graphic_width_sight); }
            set { SetPropertyValue<double?>(NameOf.rmd_graphic_width_sight, value); }
        }

#endregion
    }
}
