/*
 * Maps one row of the rmd_space table to an object whose column properties read and write values
 * in the base model, each keyed by a fixed PropertyNameHash constant. Foreign key columns hold
 * RowIdentifier values, and the Get… methods turn them into related model records through
 * GetRelated, or into Division and DivisionCluster objects through framework services. Derived
 * properties build on these lookups: the graphic size strings fall back to the linked space type,
 * and LocationGroupName steps through several name sources. OnSaving upper-cases the serial before
 * each save, and the display-name overrides join the type label with the serial or the row id.
 */
using System;
using System.Linq;
using System.Text;
using ALVITIA.Standard.Attributes;

namespace ALVITIA.Models
{
	/// <summary>
	/// The Table attribute binds the class to rmd_space, and each Column attribute below binds a
	/// property to a column of the same name.
	/// </summary>
	[Table("rmd_space")]
	public sealed class RmdSpaceModel : DatabaseSchema.Model<RmdSpaceTable>
	{
		/// <summary>
		/// Passes the caller's parameters to the base unchanged, so the caller decides the creation
		/// mode and any identifiers.
		/// </summary>
		public RmdSpaceModel(DatabaseSchema.ModelParameters parameters) : base(parameters)
		{
		}

		/// <summary>
		/// Private parameterless constructor that creates the model in Default mode with no
		/// server_id or id set.
		/// </summary>
		private RmdSpaceModel() : base(new DatabaseSchema.ModelParameters
		{
			Mode = DatabaseSchema.ModelCreationMode.Default
		})
		{
		}

		/// <summary>
		/// Newtonsoft uses this constructor because of JsonConstructor, taking server_id and id
		/// from the JSON keys of the same names and marking the instance as Deserialize mode. The
		/// remaining JSON properties are then assigned through the public setters.
		/// </summary>
		[Newtonsoft.Json.JsonConstructor]
		private RmdSpaceModel([Newtonsoft.Json.JsonProperty("server_id")] Standard.ServerIdentifier server_id, [Newtonsoft.Json.JsonProperty("id")] Standard.RowIdentifier id)
			: base(new DatabaseSchema.ModelParameters
			{
				Mode = DatabaseSchema.ModelCreationMode.Deserialize,
				server_id = server_id,
				id = id
			})
		{
		}

		public PostoolModel GetPostool()
		{
			// GetRelated resolves the postool id into related PostoolModel records.
			var _list_related = GetRelated<PostoolModel>(rmd_space_postool_id);
			// The null-conditional call gives null when GetRelated returns null, and
			// FirstOrDefault gives null when the list is empty, so callers must handle a null
			// result. Each Get… relation method below follows this same pattern.
			return _list_related?.FirstOrDefault();
		}

		public ListDivisionClusterModel GetListDivisionCluster()
		{
			// Looks up the division cluster record by rmd_space_division_cluster_id and returns
			// only the first match.
			var _list_related = GetRelated<ListDivisionClusterModel>(rmd_space_division_cluster_id);
			return _list_related?.FirstOrDefault();
		}

		public ListDivisionModel GetListDivision()
		{
			// Returns the division as a ListDivisionModel record, whereas GetDivision further down
			// returns a Division object from ListDivisionService.
			var _list_related = GetRelated<ListDivisionModel>(rmd_space_division_id);
			return _list_related?.FirstOrDefault();
		}

		public UserModel GetUser()
		{
			var _list_related = GetRelated<UserModel>(rmd_space_user_id);
			return _list_related?.FirstOrDefault();
		}

		public ShopModel GetShop()
		{
			var _list_related = GetRelated<ShopModel>(rmd_space_shop_id);
			return _list_related?.FirstOrDefault();
		}

		public ShopDepartmentModel GetShopDepartment()
		{
			var _list_related = GetRelated<ShopDepartmentModel>(rmd_space_shop_department_id);
			return _list_related?.FirstOrDefault();
		}

		public ListTypeMaterialModel GetListTypeMaterial()
		{
			// Relation through rmd_space_type_material_id, which is separate from the uint
			// rmd_space_type_material_requirement column.
			var _list_related = GetRelated<ListTypeMaterialModel>(rmd_space_type_material_id);
			return _list_related?.FirstOrDefault();
		}

        public ListTypeRmdSpaceModel GetListTypeRmdSpace()
		{
			// Both _rmd_graphic_width/_rmd_graphic_height and the display-name methods use this
			// type record. When it returns null, they fall back to ListTypeRmdSpaceModel.OTHER or
			// leave out the label.
			var _list_related = GetRelated<ListTypeRmdSpaceModel>(rmd_space_type_rmd_space_id);
			return _list_related?.FirstOrDefault();
		}

		public RmdSpaceGroupModel GetRmdSpaceGroup()
		{
			// LocationGroupName checks the name on this group record first.
			var _list_related = GetRelated<RmdSpaceGroupModel>(rmd_space_rmd_space_group_id);
			return _list_related?.FirstOrDefault();
		}

		[ALVITIA.Standard.Attributes.Column("rmd_graphic_height")]
		[Newtonsoft.Json.JsonProperty("rmd_graphic_height")]
		[Newtonsoft.Json.JsonConverter(typeof(Standard.JsonConverters.NullableDoubleConverter))]
		public double? rmd_graphic_height
		{
			// The getter and the setter must use the same hash constant, because it is the only
			// link between the property and its stored value. Every property below pairs its own
			// constant in the same way, so copying a property means giving it a new constant.
			get => GetPropertyValue<double?>(unchecked((Standard.PropertyNameHash)(-3166693632370348604L)));
			set => SetPropertyValue(unchecked((Standard.PropertyNameHash)(-3166693632370348604L)), value);
		}

		[ALVITIA.Standard.Attributes.Column("rmd_graphic_height_sight")]
		[Newtonsoft.Json.JsonProperty("rmd_graphic_height_sight")]
		[Newtonsoft.Json.JsonConverter(typeof(Standard.JsonConverters.NullableDoubleConverter))]
		public double? rmd_graphic_height_sight
		{
			get => GetPropertyValue<double?>(unchecked((Standard.PropertyNameHash)(-6761538918642921708L)));
			set => SetPropertyValue(unchecked((Standard.PropertyNameHash)(-6761538918642921708L)), value);
		}

		[ALVITIA.Standard.Attributes.Column("rmd_graphic_width")]
		[Newtonsoft.Json.JsonProperty("rmd_graphic_width")]
		[Newtonsoft.Json.JsonConverter(typeof(Standard.JsonConverters.NullableDoubleConverter))]
		public double? rmd_graphic_width
		{
			// A null value here makes _rmd_graphic_width take the width from the space type.
			get => GetPropertyValue<double?>((Standard.PropertyNameHash)6183922467155502025L);
			set => SetPropertyValue((Standard.PropertyNameHash)6183922467155502025L, value);
		}

		[ALVITIA.Standard.Attributes.Column("rmd_graphic_width_sight")]
		[Newtonsoft.Json.JsonProperty("rmd_graphic_width_sight")]
		[Newtonsoft.Json.JsonConverter(typeof(Standard.JsonConverters.NullableDoubleConverter))]
		public double? rmd_graphic_width_sight
		{
			get => GetPropertyValue<double?>((Standard.PropertyNameHash)7224957385875891480L);
			set => SetPropertyValue((Standard.PropertyNameHash)7224957385875891480L, value);
		}

		[ALVITIA.Standard.Attributes.Column("rmd_space_comment")]
		[Newtonsoft.Json.JsonProperty("rmd_space_comment")]
		public string rmd_space_comment
		{
			// Every string getter in this class turns a stored null into string.Empty, so readers
			// never see null, while the setter stores whatever it is given, null included.
			get => GetPropertyValue<string>(unchecked((Standard.PropertyNameHash)(-4376932313052197176L))) ?? string.Empty;
			set => SetPropertyValue(unchecked((Standard.PropertyNameHash)(-4376932313052197176L)), value);
		}

		[ALVITIA.Standard.Attributes.Column("rmd_space_date_available_from")]
		[Newtonsoft.Json.JsonProperty("rmd_space_date_available_from")]
		[Newtonsoft.Json.JsonConverter(typeof(Standard.JsonConverters.UnixTimestampWrittenOutConverter))]
		public UnixTimestamp rmd_space_date_available_from
		{
			// UnixTimestampWrittenOutConverter handles this property's JSON form. Both date
			// columns use the same converter.
			get => GetPropertyValue<UnixTimestamp>((Standard.PropertyNameHash)6159216537698385471L);
			set => SetPropertyValue((Standard.PropertyNameHash)6159216537698385471L, value);
		}

		[ALVITIA.Standard.Attributes.Column("rmd_space_date_available_to")]
		[Newtonsoft.Json.JsonProperty("rmd_space_date_available_to")]
		[Newtonsoft.Json.JsonConverter(typeof(Standard.JsonConverters.UnixTimestampWrittenOutConverter))]
		public UnixTimestamp rmd_space_date_available_to
		{
			get => GetPropertyValue<UnixTimestamp>(unchecked((Standard.PropertyNameHash)(-2767664222523496335L)));
			set => SetPropertyValue(unchecked((Standard.PropertyNameHash)(-2767664222523496335L)), value);
		}

		[ALVITIA.Standard.Attributes.Column("rmd_space_division_cluster_id")]
		[Newtonsoft.Json.JsonProperty("rmd_space_division_cluster_id")]
		public Standard.RowIdentifier rmd_space_division_cluster_id
		{
			get => GetPropertyValue<Standard.RowIdentifier>((Standard.PropertyNameHash)1066411414177470703L);
			set => SetPropertyValue((Standard.PropertyNameHash)1066411414177470703L, value);
		}

		[ALVITIA.Standard.Attributes.Column("rmd_space_division_id")]
		[Newtonsoft.Json.JsonProperty("rmd_space_division_id")]
		public Standard.RowIdentifier rmd_space_division_id
		{
			get => GetPropertyValue<Standard.RowIdentifier>((Standard.PropertyNameHash)3345663083623204857L);
			set => SetPropertyValue((Standard.PropertyNameHash)3345663083623204857L, value);
		}

		[ALVITIA.Standard.Attributes.Column("rmd_space_group")]
		[Newtonsoft.Json.JsonProperty("rmd_space_group")]
		[ALVITIA.Standard.Attributes.Indexed]
		public string rmd_space_group
		{
			// The Indexed attribute marks this column, along with rmd_space_rmd_space_group_id,
			// rmd_space_serial and rmd_space_type_rmd_space_id.
			get => GetPropertyValue<string>((Standard.PropertyNameHash)8389699255050773680L) ?? string.Empty;
			set => SetPropertyValue((Standard.PropertyNameHash)8389699255050773680L, value);
		}

		[ALVITIA.Standard.Attributes.Column("rmd_space_group_sub")]
		[Newtonsoft.Json.JsonProperty("rmd_space_group_sub")]
		public string rmd_space_group_sub
		{
			get => GetPropertyValue<string>((Standard.PropertyNameHash)9105130560677163204L) ?? string.Empty;
			set => SetPropertyValue((Standard.PropertyNameHash)9105130560677163204L, value);
		}

		[ALVITIA.Standard.Attributes.Column("rmd_space_height")]
		[Newtonsoft.Json.JsonProperty("rmd_space_height")]
		[Newtonsoft.Json.JsonConverter(typeof(Standard.JsonConverters.NullableDoubleConverter))]
		public double? rmd_space_height
		{
			get => GetPropertyValue<double?>((Standard.PropertyNameHash)3326088576945724194L);
			set => SetPropertyValue((Standard.PropertyNameHash)3326088576945724194L, value);
		}

		[ALVITIA.Standard.Attributes.Column("rmd_space_installation_by")]
		[Newtonsoft.Json.JsonProperty("rmd_space_installation_by")]
		public string rmd_space_installation_by
		{
			get => GetPropertyValue<string>(unchecked((Standard.PropertyNameHash)(-6180648691378519507L))) ?? string.Empty;
			set => SetPropertyValue(unchecked((Standard.PropertyNameHash)(-6180648691378519507L)), value);
		}

		[ALVITIA.Standard.Attributes.Column("rmd_space_location")]
		[Newtonsoft.Json.JsonProperty("rmd_space_location")]
		public string rmd_space_location
		{
			get => GetPropertyValue<string>((Standard.PropertyNameHash)4974624265850486971L) ?? string.Empty;
			set => SetPropertyValue((Standard.PropertyNameHash)4974624265850486971L, value);
		}

		[ALVITIA.Standard.Attributes.Column("rmd_space_location_name")]
		[Newtonsoft.Json.JsonProperty("rmd_space_location_name")]
		public string rmd_space_location_name
		{
			get => GetPropertyValue<string>((Standard.PropertyNameHash)751408021454654152L) ?? string.Empty;
			set => SetPropertyValue((Standard.PropertyNameHash)751408021454654152L, value);
		}

		[ALVITIA.Standard.Attributes.Column("rmd_space_location_sub")]
		[Newtonsoft.Json.JsonProperty("rmd_space_location_sub")]
		public string rmd_space_location_sub
		{
			get => GetPropertyValue<string>((Standard.PropertyNameHash)1500785275012397919L) ?? string.Empty;
			set => SetPropertyValue((Standard.PropertyNameHash)1500785275012397919L, value);
		}

		[ALVITIA.Standard.Attributes.Column("rmd_space_name")]
		[Newtonsoft.Json.JsonProperty("rmd_space_name")]
		public string rmd_space_name
		{
			get => GetPropertyValue<string>((Standard.PropertyNameHash)308909413080316925L) ?? string.Empty;
			set => SetPropertyValue((Standard.PropertyNameHash)308909413080316925L, value);
		}

		[ALVITIA.Standard.Attributes.Column("rmd_space_param1")]
		[Newtonsoft.Json.JsonProperty("rmd_space_param1")]
		public string rmd_space_param1
		{
			get => GetPropertyValue<string>((Standard.PropertyNameHash)6406778928533326944L) ?? string.Empty;
			set => SetPropertyValue((Standard.PropertyNameHash)6406778928533326944L, value);
		}

		[ALVITIA.Standard.Attributes.Column("rmd_space_param2")]
		[Newtonsoft.Json.JsonProperty("rmd_space_param2")]
		public string rmd_space_param2
		{
			get => GetPropertyValue<string>(unchecked((Standard.PropertyNameHash)(-4823738192284245781L))) ?? string.Empty;
			set => SetPropertyValue(unchecked((Standard.PropertyNameHash)(-4823738192284245781L)), value);
		}

		[ALVITIA.Standard.Attributes.Column("rmd_space_position")]
		[Newtonsoft.Json.JsonProperty("rmd_space_position")]
		public string rmd_space_position
		{
			get => GetPropertyValue<string>((Standard.PropertyNameHash)1579845264650196565L) ?? string.Empty;
			set => SetPropertyValue((Standard.PropertyNameHash)1579845264650196565L, value);
		}

		[ALVITIA.Standard.Attributes.Column("rmd_space_position_sub")]
		[Newtonsoft.Json.JsonProperty("rmd_space_position_sub")]
		public string rmd_space_position_sub
		{
			get => GetPropertyValue<string>(unchecked((Standard.PropertyNameHash)(-3448133607390290045L))) ?? string.Empty;
			set => SetPropertyValue(unchecked((Standard.PropertyNameHash)(-3448133607390290045L)), value);
		}

		[ALVITIA.Standard.Attributes.Column("rmd_space_postool_id")]
		[Newtonsoft.Json.JsonProperty("rmd_space_postool_id")]
		public Standard.RowIdentifier rmd_space_postool_id
		{
			get => GetPropertyValue<Standard.RowIdentifier>((Standard.PropertyNameHash)6641620281478301766L);
			set => SetPropertyValue((Standard.PropertyNameHash)6641620281478301766L, value);
		}

		[ALVITIA.Standard.Attributes.Column("rmd_space_prio")]
		[Newtonsoft.Json.JsonProperty("rmd_space_prio")]
		[Newtonsoft.Json.JsonConverter(typeof(Standard.JsonConverters.UnsignedIntConverter))]
		public uint rmd_space_prio
		{
			// A uint read through UnsignedIntConverter in JSON, so the value cannot be negative.
			get => GetPropertyValue<uint>((Standard.PropertyNameHash)3557066153711201673L);
			set => SetPropertyValue((Standard.PropertyNameHash)3557066153711201673L, value);
		}

		[ALVITIA.Standard.Attributes.Column("rmd_space_rmd_space_group_id")]
		[Newtonsoft.Json.JsonProperty("rmd_space_rmd_space_group_id")]
		[ALVITIA.Standard.Attributes.Indexed]
		public Standard.RowIdentifier rmd_space_rmd_space_group_id
		{
			get => GetPropertyValue<Standard.RowIdentifier>((Standard.PropertyNameHash)8050573959774176307L);
			set => SetPropertyValue((Standard.PropertyNameHash)8050573959774176307L, value);
		}

		[ALVITIA.Standard.Attributes.Column("rmd_space_serial")]
		[Newtonsoft.Json.JsonProperty("rmd_space_serial")]
		[ALVITIA.Standard.Attributes.Indexed]
		public string rmd_space_serial
		{
			get => GetPropertyValue<string>(unchecked((Standard.PropertyNameHash)(-3262841203530347661L))) ?? string.Empty;
			// OnSaving rewrites this value in upper case before every save.
			set => SetPropertyValue(unchecked((Standard.PropertyNameHash)(-3262841203530347661L)), value);
		}

		[ALVITIA.Standard.Attributes.Column("rmd_space_shape")]
		[Newtonsoft.Json.JsonProperty("rmd_space_shape")]
		public string rmd_space_shape
		{
			get => GetPropertyValue<string>((Standard.PropertyNameHash)806637449130770617L) ?? string.Empty;
			set => SetPropertyValue((Standard.PropertyNameHash)806637449130770617L, value);
		}

		[ALVITIA.Standard.Attributes.Column("rmd_space_shop_department_id")]
		[Newtonsoft.Json.JsonProperty("rmd_space_shop_department_id")]
		public Standard.RowIdentifier rmd_space_shop_department_id
		{
			get => GetPropertyValue<Standard.RowIdentifier>((Standard.PropertyNameHash)2483963409386780439L);
			set => SetPropertyValue((Standard.PropertyNameHash)2483963409386780439L, value);
		}

		[ALVITIA.Standard.Attributes.Column("rmd_space_shop_id")]
		[Newtonsoft.Json.JsonProperty("rmd_space_shop_id")]
		public Standard.RowIdentifier rmd_space_shop_id
		{
			get => GetPropertyValue<Standard.RowIdentifier>(unchecked((Standard.PropertyNameHash)(-3842167111050418943L)));
			set => SetPropertyValue(unchecked((Standard.PropertyNameHash)(-3842167111050418943L)), value);
		}

		[ALVITIA.Standard.Attributes.Column("rmd_space_sis_id")]
		[Newtonsoft.Json.JsonProperty("rmd_space_sis_id")]
		public Standard.RowIdentifier rmd_space_sis_id
		{
			get => GetPropertyValue<Standard.RowIdentifier>(unchecked((Standard.PropertyNameHash)(-3473519625181258154L)));
			set => SetPropertyValue(unchecked((Standard.PropertyNameHash)(-3473519625181258154L)), value);
		}

		[ALVITIA.Standard.Attributes.Column("rmd_space_status")]
		[Newtonsoft.Json.JsonProperty("rmd_space_status")]
		public string rmd_space_status
		{
			get => GetPropertyValue<string>((Standard.PropertyNameHash)8697316124307114218L) ?? string.Empty;
			set => SetPropertyValue((Standard.PropertyNameHash)8697316124307114218L, value);
		}

		[ALVITIA.Standard.Attributes.Column("rmd_space_type_material_id")]
		[Newtonsoft.Json.JsonProperty("rmd_space_type_material_id")]
		public Standard.RowIdentifier rmd_space_type_material_id
		{
			get => GetPropertyValue<Standard.RowIdentifier>((Standard.PropertyNameHash)8097452656417757018L);
			set => SetPropertyValue((Standard.PropertyNameHash)8097452656417757018L, value);
		}

		[ALVITIA.Standard.Attributes.Column("rmd_space_type_material_requirement")]
		[Newtonsoft.Json.JsonProperty("rmd_space_type_material_requirement")]
		[Newtonsoft.Json.JsonConverter(typeof(Standard.JsonConverters.UnsignedIntConverter))]
		public uint rmd_space_type_material_requirement
		{
			get => GetPropertyValue<uint>(unchecked((Standard.PropertyNameHash)(-5358127798221591548L)));
			set => SetPropertyValue(unchecked((Standard.PropertyNameHash)(-5358127798221591548L)), value);
		}

		[ALVITIA.Standard.Attributes.Column("rmd_space_type_rmd_space_id")]
		[Newtonsoft.Json.JsonProperty("rmd_space_type_rmd_space_id")]
		[ALVITIA.Standard.Attributes.Indexed]
		public Standard.RowIdentifier rmd_space_type_rmd_space_id
		{
			get => GetPropertyValue<Standard.RowIdentifier>(unchecked((Standard.PropertyNameHash)(-7726229895975135120L)));
			set => SetPropertyValue(unchecked((Standard.PropertyNameHash)(-7726229895975135120L)), value);
		}

		[ALVITIA.Standard.Attributes.Column("rmd_space_user_id")]
		[Newtonsoft.Json.JsonProperty("rmd_space_user_id")]
		public Standard.RowIdentifier rmd_space_user_id
		{
			get => GetPropertyValue<Standard.RowIdentifier>(unchecked((Standard.PropertyNameHash)(-9154834813887980907L)));
			set => SetPropertyValue(unchecked((Standard.PropertyNameHash)(-9154834813887980907L)), value);
		}

		[ALVITIA.Standard.Attributes.Column("rmd_space_width")]
		[Newtonsoft.Json.JsonProperty("rmd_space_width")]
		[Newtonsoft.Json.JsonConverter(typeof(Standard.JsonConverters.NullableDoubleConverter))]
		public double? rmd_space_width
		{
			get => GetPropertyValue<double?>((Standard.PropertyNameHash)230531054929519136L);
			set => SetPropertyValue((Standard.PropertyNameHash)230531054929519136L, value);
		}

		public Division GetDivision()
		{
			// Gets the division through ListDivisionService using the division id and this
			// record's server_id. The graphic-size getters and the display-name methods pass the
			// result to ListTypeRmdSpaceModel.OTHER.
			return Wrapper.Get<ALVITIA.Framework.ListDivisionService>().Get(rmd_space_division_id, server_id);
		}

		public DivisionCluster GetDivisionCluster()
		{
			// Gets the cluster through ListDivisionClusterService, scoped by server_id in the same
			// way as GetDivision.
			return Wrapper.Get<ALVITIA.Framework.ListDivisionClusterService>().Get(rmd_space_division_cluster_id, server_id);
		}

		/// <summary>
		/// Left out of JSON. It is a text view of rmd_graphic_width whose value depends on the
		/// linked type, so it is not stored itself.
		/// </summary>
		[Newtonsoft.Json.JsonIgnore]
		public string _rmd_graphic_width
		{
			get
			{
				// Uses the linked space type, or the OTHER default for this record's division when
				// no type is linked, as the source of a fallback width.
				var _type_rmd_space = GetListTypeRmdSpace() ?? ListTypeRmdSpaceModel.OTHER(_wrapper, server_id, GetDivision());
				// Takes the record's own width first and the type's width second. For example,
				// with no width on the record and a type width of 120, the result is "120". When
				// both are null, the pattern fails and the getter returns an empty string.
				if ((rmd_graphic_width ?? _type_rmd_space?.rmd_graphic_width) is double _value)
					return _value.ToString(System.Globalization.CultureInfo.InvariantCulture);
				return string.Empty;
			}
			set
			{
				rmd_graphic_width = value.NullIfZero()?.ToDouble();
			}
		}

		[Newtonsoft.Json.JsonIgnore]
		public string _rmd_graphic_height
		{
			get
			{
				// Same fallback chain as _rmd_graphic_width, using the height columns.
				var _type_rmd_space = GetListTypeRmdSpace() ?? ListTypeRmdSpaceModel.OTHER(_wrapper, server_id, GetDivision());
				// The record's height wins when set. If it is null, the type's height is used, and
				// if both are null, the getter gives an empty string.
				if ((rmd_graphic_height ?? _type_rmd_space?.rmd_graphic_height) is double _value)
					return _value.ToString(System.Globalization.CultureInfo.InvariantCulture);
				return string.Empty;
			}
			set
			{
				// Clearing the height to null makes the getter fall back to the type height on the
				// next read.
				rmd_graphic_height = value.NullIfZero()?.ToDouble();
			}
		}
		/// <summary>
		/// Hook that runs after a save. This model takes no action there.
		/// </summary>
		public override void OnSaved()
		{
		}

		public override void OnSaving()
		{
			// Stores the serial in invariant upper case before each save, so "ab12x" is saved as
			// "AB12X" no matter what the current culture is.
			rmd_space_serial = rmd_space_serial?.ToUpperInvariant() ?? string.Empty;
		}

		/// <summary>
		/// A readable location label built from up to four sources, where null, empty and
		/// whitespace-only values all count as missing.
		/// </summary>
		public string LocationGroupName
		{
			get
			{
				// The linked group's name has the highest priority. It is null when no group
				// record is found.
				var _group_name = GetRmdSpaceGroup()?.rmd_space_group_name;
				if (!string.IsNullOrWhiteSpace(_group_name)) return _group_name;

				// Next comes the location name stored on the record itself.
				if (!string.IsNullOrWhiteSpace(rmd_space_location_name)) return rmd_space_location_name;

				// The location code is looked up in ListRmdSpaceLocation. The variable named _key
				// receives the mapped value, and the raw location code is returned when the code
				// has no entry.
				if (!string.IsNullOrWhiteSpace(rmd_space_location))
					return _wrapper.Get<ALVITIA.Framework.ListService>().ListRmdSpaceLocation.TryGetValue(rmd_space_location, out var _key) ? _key : rmd_space_location;

				// When every source is missing, the result is the translated "#unknown location"
				// text.
				return "#unknown location".Translate();
			}
		}

		/// <summary>
		/// Long label. An unsaved record with a default id shows only the name of the OTHER type
		/// for its division.
		/// </summary>
		protected override string _getDisplayNameLong()
		{
			// A default id means the record has no row yet, so it has no serial or id to show.
			if (id == default(Standard.RowIdentifier))
				return ListTypeRmdSpaceModel.OTHER(_wrapper, server_id, GetDivision()).type_rmd_space_name;

			var _result = new System.Text.StringBuilder();
			// The type label is optional. Without a type the result starts with a space, for
			// example " [AB12]".
			var _model_relation = GetListTypeRmdSpace();

			if (_model_relation != null)
			{
				// ToLabelLong gives the long type label, which comes first in the result.
				_result.Append(_model_relation.ToLabelLong());
			}

			// A non-blank serial is preferred, giving for example "Shelf [AB12]".
			if (!string.IsNullOrWhiteSpace(rmd_space_serial))
			{
				_result.Append(" [");
				_result.Append(rmd_space_serial);
				_result.Append("]");
			}
			else
			{
				// With no serial, the row id follows a '#', so id 57 gives "Shelf [#57]".
				_result.Append(" [#");
				_result.Append(id);
				_result.Append("]");
			}

			return _result.ToString();
		}

		/// <summary>
		/// Short label, built the same way as _getDisplayNameLong but using the type's
		/// ToLabelShort, so the two methods must be changed together.
		/// </summary>
		protected override string _getDisplayNameShort()
		{
			// Unsaved records show the OTHER type name here as well, and no bracketed part is
			// added.
			if (id == default(Standard.RowIdentifier))
				return ListTypeRmdSpaceModel.OTHER(_wrapper, server_id, GetDivision()).type_rmd_space_name;

			var _result = new System.Text.StringBuilder();
			var _model_relation = GetListTypeRmdSpace();

			if (_model_relation != null)
			{
				// Short type label followed by the same serial or "#id" suffix as the long form.
				_result.Append(_model_relation.ToLabelShort());
			}

			if (!string.IsNullOrWhiteSpace(rmd_space_serial))
			{
				_result.Append(" [");
				_result.Append(rmd_space_serial);
				_result.Append("]");
			}
			else
			{
				// The id fallback matches the long form, so a record with no serial shows " [#57]"
				// in both labels.
				_result.Append(" [#");
				_result.Append(id);
				_result.Append("]");
			}

			return _result.ToString();
		}
	}
}
