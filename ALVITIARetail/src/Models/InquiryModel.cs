/*
 * Maps one row of the inquiry table to a model object whose columns are read and written through a
 * keyed property store and which Newtonsoft.Json can serialise and rebuild. Each column property
 * passes one fixed key to both GetPropertyValue and SetPropertyValue. The Get* methods turn the
 * stored row identifiers into related models, or into a Division from a service in the case of
 * GetDivision. Before the base save runs, OnSaving turns a "DONE" status into a finished flag and
 * a first finished timestamp. SetDeliveryUserAddress stores an address id and copies that
 * address's name and location fields into the inquiry's own delivery columns, so the inquiry keeps
 * them without a further lookup.
 */
using System.Linq;
using Newtonsoft.Json;
using ALVITIA.Standard;
using ALVITIA.Standard.JsonConverters;
using ALVITIA.Standard.Attributes;
using ALVITIA.DatabaseSchema;
using ALVITIA.Framework;
using ALVITIA.Retail;

namespace ALVITIA.Models
{
	/// <summary>
	/// Binds the model to the "inquiry" table. Each column property below carries its table column
	/// name in [Column] and uses the same name as its JSON key in [JsonProperty], so a column
	/// rename has to change both attributes together.
	/// </summary>
	[Table("inquiry")]
	public class InquiryModel : Model<InquiryTable>
	{
		/// <summary>
		/// Passes the caller's parameters through unchanged, so the caller's Mode decides whether
		/// the base treats the model as new or as loaded from the database.
		/// </summary>
		public InquiryModel(ModelParameters parameters) : base(parameters) { }
		/// <summary>
		/// Private, so code outside this class can't call it. It fixes Mode to Creation, which
		/// marks a model that has not come from the database.
		/// </summary>
		private InquiryModel() : base(new ModelParameters { Mode = ModelCreationMode.Creation }) { }

		/// <summary>
		/// Newtonsoft.Json picks this constructor because of [JsonConstructor] and fills server_id
		/// and id from the JSON keys of the same names. The model then counts as already in the
		/// database (Mode Database), and Newtonsoft sets the remaining [JsonProperty] columns
		/// afterwards through the public setters.
		/// </summary>
		[JsonConstructor]
		private InquiryModel([JsonProperty] ServerIdentifier server_id, [JsonProperty] RowIdentifier id) : base(
			new ModelParameters
			{
				Mode = ModelCreationMode.Database,
				server_id = server_id,
				id = id
			}
			)
		{ }

		/// <summary>
		/// Asks GetRelated for rows matching devision_id and returns the first one. Any further
		/// matches are dropped. A null result and an empty result both reach the caller as no
		/// model, so callers must check before use. The other relation getters below follow the
		/// same steps, each with its own id column.
		/// </summary>
		public ListDivisionModel GetListDivision()
		{
			var results = GetRelated<ListDivisionModel>(devision_id);
			// This guard is needed because FirstOrDefault throws ArgumentNullException on a null
			// sequence, so the null has to be caught before that call.
			if (results == null)
				return null;
			return results.FirstOrDefault();
		}
		/// <summary>
		/// Resolves operation_id the same way GetListDivision does: it returns the first related
		/// match, or nothing when there is none.
		/// </summary>
		public OperationModel GetOperation()
		{
			var results = GetRelated<OperationModel>(operation_id);
			if (results == null)
				return null;
			return results.FirstOrDefault();
		}
		/// <summary>
		/// Resolves postool_id. Only the first related row is returned even if GetRelated yields
		/// several.
		/// </summary>
		public PostoolModel GetPostool()
		{
			var results = GetRelated<PostoolModel>(postool_id);
			if (results == null)
				return null;
			return results.FirstOrDefault();
		}
		public ProductModel GetProduct()
		{
			var results = GetRelated<ProductModel>(product_id);
			if (results == null)
				return null;
			return results.FirstOrDefault();
		}
		public ShopModel GetShop()
		{
			var results = GetRelated<ShopModel>(shop_id);
			if (results == null)
				return null;
			return results.FirstOrDefault();
		}
		public TicketCeModel GetTicketCe()
		{
			var results = GetRelated<TicketCeModel>(ticket_ce_id);
			if (results == null)
				return null;
			return results.FirstOrDefault();
		}
		/// <summary>
		/// Resolves type_postool_id. GetListTypePostoolLayout below reads a separate column,
		/// type_postool_layout_id, so the two can point at unrelated rows.
		/// </summary>
		public ListTypePostoolModel GetListTypePostool()
		{
			var results = GetRelated<ListTypePostoolModel>(type_postool_id);
			if (results == null)
				return null;
			return results.FirstOrDefault();
		}
		public ListTypePostoolLayoutModel GetListTypePostoolLayout()
		{
			var results = GetRelated<ListTypePostoolLayoutModel>(type_postool_layout_id);
			if (results == null)
				return null;
			return results.FirstOrDefault();
		}
		/// <summary>
		/// Resolves only type_product_id. The numbered type_product_id_2 to type_product_id_12
		/// columns are plain identifiers that no method in this class resolves.
		/// </summary>
		public ListTypeProductModel GetListTypeProduct()
		{
			var results = GetRelated<ListTypeProductModel>(type_product_id);
			if (results == null)
				return null;
			return results.FirstOrDefault();
		}
		/// <summary>
		/// Resolves user_id. It does not read salesforce_user_id, even though that column has the
		/// same "Benutzer" summary.
		/// </summary>
		public UserModel GetUser()
		{
			var results = GetRelated<UserModel>(user_id);
			if (results == null)
				return null;
			return results.FirstOrDefault();
		}

		#region Columns

		/// <summary>
		/// Division
		/// </summary>
		[Column("devision_id")]
		[JsonProperty("devision_id")]
		[Indexed]
		public RowIdentifier devision_id
		{
			// Getter and setter must pass the identical key. If they differ, a value written
			// through the setter is not the one read back. [Indexed] marks this column, like
			// inquiry_status, shop_id and ticket_ce_id, for indexing.
			get => GetPropertyValue<RowIdentifier>((3812547110235906093));
			set => SetPropertyValue((3812547110235906093), value);
		}

		/// <summary>
		/// Anruf/Besuch
		/// </summary>
		[Column("inquiry_action")]
		[JsonProperty("inquiry_action")]
		public string inquiry_action
		{
			// The ?? string.Empty fallback means readers never see null. For example, after
			// inquiry_action = null a read returns "". Through this property an unset string
			// column and an empty one look the same, and the same holds for every string column
			// here.
			get => GetPropertyValue<string>((-8256679905121449037)) ?? string.Empty;
			set => SetPropertyValue((-8256679905121449037), value);
		}

		/// <summary>
		/// Zugewiesen an
		/// </summary>
		[Column("inquiry_assigned_to")]
		[JsonProperty("inquiry_assigned_to")]
		public string inquiry_assigned_to
		{
			get => GetPropertyValue<string>((-7176426490304085545)) ?? string.Empty;
			set => SetPropertyValue((-7176426490304085545), value);
		}

		/// <summary>
		/// Budget
		/// </summary>
		[Column("inquiry_budget")]
		[JsonProperty("inquiry_budget")]
		public string inquiry_budget
		{
			get => GetPropertyValue<string>((-1364009830790312233)) ?? string.Empty;
			set => SetPropertyValue((-1364009830790312233), value);
		}

		/// <summary>
		/// Kilometer
		/// </summary>
		[Column("inquiry_check")]
		[JsonProperty("inquiry_check")]
		[JsonConverter(typeof(UnsignedIntConverter))]
		public uint inquiry_check
		{
			// Stored as a uint, so negative values can't be held. UnsignedIntConverter decides how
			// the value appears in JSON, and the getter has no fallback like the string columns.
			get => GetPropertyValue<uint>((6537835418289451677));
			set => SetPropertyValue((6537835418289451677), value);
		}

		/// <summary>
		/// Abrechnungsdatum
		/// </summary>
		[Column("inquiry_check_date")]
		[JsonProperty("inquiry_check_date")]
		[JsonConverter(typeof(UnixTimestampWrittenOutConverter))]
		public UnixTimestamp inquiry_check_date
		{
			// UnixTimestampWrittenOutConverter decides the JSON form of this timestamp. The getter
			// returns whatever the store holds, without a substitute value.
			get => GetPropertyValue<UnixTimestamp>((76462135402848416));
			set => SetPropertyValue((76462135402848416), value);
		}

		/// <summary>
		/// Mitarbeiter Abrechnung
		/// </summary>
		[Column("inquiry_check_user_id")]
		[JsonProperty("inquiry_check_user_id")]
		public RowIdentifier inquiry_check_user_id
		{
			get => GetPropertyValue<RowIdentifier>((2157896419343064514));
			// Holds only an identifier. No method in this class resolves it to a user.
			set => SetPropertyValue((2157896419343064514), value);
		}

		/// <summary>
		/// Kommentar
		/// </summary>
		[Column("inquiry_comment")]
		[JsonProperty("inquiry_comment")]
		public string inquiry_comment
		{
			get => GetPropertyValue<string>((1389841429334406970)) ?? string.Empty;
			set => SetPropertyValue((1389841429334406970), value);
		}

		/// <summary>
		/// Kommentar Kunde
		/// </summary>
		[Column("inquiry_comment_customer")]
		[JsonProperty("inquiry_comment_customer")]
		public string inquiry_comment_customer
		{
			get => GetPropertyValue<string>((-1668343650471795894)) ?? string.Empty;
			set => SetPropertyValue((-1668343650471795894), value);
		}

		/// <summary>
		/// Kommentar DFD
		/// </summary>
		[Column("inquiry_comment_dfd")]
		[JsonProperty("inquiry_comment_dfd")]
		public string inquiry_comment_dfd
		{
			get => GetPropertyValue<string>((-8738177330867307852)) ?? string.Empty;
			set => SetPropertyValue((-8738177330867307852), value);
		}

		/// <summary>
		/// Material
		/// </summary>
		[Column("inquiry_costs")]
		[JsonProperty("inquiry_costs")]
		[JsonConverter(typeof(NullableDoubleConverter))]
		public double? inquiry_costs
		{
			// Nullable, so null stays distinct from 0 for this cost. By contrast, the string
			// columns fold null into "".
			get => GetPropertyValue<double?>((5972961415919760912));
			set => SetPropertyValue((5972961415919760912), value);
		}

		/// <summary>
		/// FRmU €
		/// </summary>
		[Column("inquiry_costs_external")]
		[JsonProperty("inquiry_costs_external")]
		[JsonConverter(typeof(NullableDoubleConverter))]
		public double? inquiry_costs_external
		{
			get => GetPropertyValue<double?>((-2423118967319283620));
			set => SetPropertyValue((-2423118967319283620), value);
		}

		/// <summary>
		/// Anlegedatum
		/// </summary>
		[Column("inquiry_date_created")]
		[JsonProperty("inquiry_date_created")]
		[JsonConverter(typeof(UnixTimestampWrittenOutConverter))]
		public UnixTimestamp inquiry_date_created
		{
			get => GetPropertyValue<UnixTimestamp>((111817846810972273));
			set => SetPropertyValue((111817846810972273), value);
		}

		/// <summary>
		/// Erledigt am
		/// </summary>
		[Column("inquiry_date_finished")]
		[JsonProperty("inquiry_date_finished")]
		[JsonConverter(typeof(UnixTimestampWrittenOutConverter))]
		public UnixTimestamp inquiry_date_finished
		{
			// OnSaving sets this to the current time on the save that first marks the inquiry
			// finished while inquiry_status is "DONE".
			get => GetPropertyValue<UnixTimestamp>((-3829693702834901379));
			// Once inquiry_is_finished is 1, OnSaving no longer touches this value, so a date set
			// directly here survives later saves.
			set => SetPropertyValue((-3829693702834901379), value);
		}

		/// <summary>
		/// Ort
		/// </summary>
		[Column("inquiry_delivery_addr_city")]
		[JsonProperty("inquiry_delivery_addr_city")]
		public string inquiry_delivery_addr_city
		{
			get => GetPropertyValue<string>((344059251224163692)) ?? string.Empty;
			set => SetPropertyValue((344059251224163692), value);
		}

		/// <summary>
		/// Land
		/// </summary>
		[Column("inquiry_delivery_addr_country_id")]
		[JsonProperty("inquiry_delivery_addr_country_id")]
		public RowIdentifier inquiry_delivery_addr_country_id
		{
			get => GetPropertyValue<RowIdentifier>((5788502543713892850));
			// Written by SetDeliveryUserAddress from the looked-up address, along with the other
			// inquiry_delivery_addr columns.
			set => SetPropertyValue((5788502543713892850), value);
		}

		/// <summary>
		/// Bundesland
		/// </summary>
		[Column("inquiry_delivery_addr_country_state_id")]
		[JsonProperty("inquiry_delivery_addr_country_state_id")]
		public RowIdentifier inquiry_delivery_addr_country_state_id
		{
			get => GetPropertyValue<RowIdentifier>((-2183993754566151528));
			set => SetPropertyValue((-2183993754566151528), value);
		}

		/// <summary>
		/// Straße
		/// </summary>
		[Column("inquiry_delivery_addr_street")]
		[JsonProperty("inquiry_delivery_addr_street")]
		public string inquiry_delivery_addr_street
		{
			get => GetPropertyValue<string>((6799652576297098329)) ?? string.Empty;
			set => SetPropertyValue((6799652576297098329), value);
		}

		/// <summary>
		/// Straße 2
		/// </summary>
		[Column("inquiry_delivery_addr_street2")]
		[JsonProperty("inquiry_delivery_addr_street2")]
		public string inquiry_delivery_addr_street2
		{
			get => GetPropertyValue<string>((3008297508377180028)) ?? string.Empty;
			set => SetPropertyValue((3008297508377180028), value);
		}

		/// <summary>
		/// PLZ
		/// </summary>
		[Column("inquiry_delivery_addr_zip")]
		[JsonProperty("inquiry_delivery_addr_zip")]
		public string inquiry_delivery_addr_zip
		{
			get => GetPropertyValue<string>((2506786722351623168)) ?? string.Empty;
			set => SetPropertyValue((2506786722351623168), value);
		}

		/// <summary>
		/// Name
		/// </summary>
		[Column("inquiry_delivery_name")]
		[JsonProperty("inquiry_delivery_name")]
		public string inquiry_delivery_name
		{
			get => GetPropertyValue<string>((-2236592620981169888)) ?? string.Empty;
			set => SetPropertyValue((-2236592620981169888), value);
		}

		/// <summary>
		/// Name Zusatz
		/// </summary>
		[Column("inquiry_delivery_name_more")]
		[JsonProperty("inquiry_delivery_name_more")]
		public string inquiry_delivery_name_more
		{
			get => GetPropertyValue<string>((8650841984177371296)) ?? string.Empty;
			set => SetPropertyValue((8650841984177371296), value);
		}

		/// <summary>
		/// Geliefert an
		/// </summary>
		[Column("inquiry_delivery_user_address_id")]
		[JsonProperty("inquiry_delivery_user_address_id")]
		public RowIdentifier inquiry_delivery_user_address_id
		{
			get => GetPropertyValue<RowIdentifier>((-1600255419340773984));
			// SetDeliveryUserAddress stores this id even when the address lookup finds nothing. In
			// that case it can name an address whose fields were never copied into the delivery
			// columns.
			set => SetPropertyValue((-1600255419340773984), value);
		}

		/// <summary>
		/// Soll-Datum/Zeit
		/// </summary>
		[Column("inquiry_desired_date")]
		[JsonProperty("inquiry_desired_date")]
		public string inquiry_desired_date
		{
			get => GetPropertyValue<string>((575632191234832687)) ?? string.Empty;
			// Kept as free text, unlike the UnixTimestamp columns, so nothing here checks or
			// parses it as a date.
			set => SetPropertyValue((575632191234832687), value);
		}

		/// <summary>
		/// DFD Auftrag
		/// </summary>
		[Column("inquiry_dfd_order_id")]
		[JsonProperty("inquiry_dfd_order_id")]
		public string inquiry_dfd_order_id
		{
			get => GetPropertyValue<string>((-4932273690231785525)) ?? string.Empty;
			set => SetPropertyValue((-4932273690231785525), value);
		}

		/// <summary>
		/// Stunden
		/// </summary>
		[Column("inquiry_duration")]
		[JsonProperty("inquiry_duration")]
		[JsonConverter(typeof(UnsignedIntConverter))]
		public uint inquiry_duration
		{
			get => GetPropertyValue<uint>((3815277882536891418));
			set => SetPropertyValue((3815277882536891418), value);
		}

		/// <summary>
		/// OLD - Extrabilling
		/// </summary>
		[Column("inquiry_extrabilling")]
		[JsonProperty("inquiry_extrabilling")]
		public string inquiry_extrabilling
		{
			get => GetPropertyValue<string>((-1177784898917358583)) ?? string.Empty;
			set => SetPropertyValue((-1177784898917358583), value);
		}

		/// <summary>
		/// Erledigt
		/// </summary>
		[Column("inquiry_is_finished")]
		[JsonProperty("inquiry_is_finished")]
		[JsonConverter(typeof(UnsignedIntConverter))]
		public uint inquiry_is_finished
		{
			get => GetPropertyValue<uint>((-2330238268657619371));
			// OnSaving treats only the value 1 as finished. Any other value, such as 0 or 2,
			// counts as not finished, so the next save with status "DONE" stamps
			// inquiry_date_finished and sets this to 1.
			set => SetPropertyValue((-2330238268657619371), value);
		}

		/// <summary>
		/// Druckvorgang
		/// </summary>
		[Column("inquiry_is_print")]
		[JsonProperty("inquiry_is_print")]
		[JsonConverter(typeof(UnsignedIntConverter))]
		public uint inquiry_is_print
		{
			get => GetPropertyValue<uint>((819510275679046715));
			set => SetPropertyValue((819510275679046715), value);
		}

		/// <summary>
		/// Materialbedarf (Ersatzteile)
		/// </summary>
		[Column("inquiry_material_required")]
		[JsonProperty("inquiry_material_required")]
		public string inquiry_material_required
		{
			get => GetPropertyValue<string>((3418211290388630462)) ?? string.Empty;
			set => SetPropertyValue((3418211290388630462), value);
		}

		/// <summary>
		/// Anbieter
		/// </summary>
		[Column("inquiry_provider")]
		[JsonProperty("inquiry_provider")]
		public string inquiry_provider
		{
			get => GetPropertyValue<string>((-707942184757107546)) ?? string.Empty;
			set => SetPropertyValue((-707942184757107546), value);
		}

		/// <summary>
		/// Angebotsnummer
		/// </summary>
		[Column("inquiry_request_from")]
		[JsonProperty("inquiry_request_from")]
		public string inquiry_request_from
		{
			get => GetPropertyValue<string>((7320574772236548634)) ?? string.Empty;
			set => SetPropertyValue((7320574772236548634), value);
		}

		/// <summary>
		/// Begründung bei Ablehnung
		/// </summary>
		[Column("inquiry_review_dfd")]
		[JsonProperty("inquiry_review_dfd")]
		public string inquiry_review_dfd
		{
			get => GetPropertyValue<string>((-7381132995043927322)) ?? string.Empty;
			set => SetPropertyValue((-7381132995043927322), value);
		}

		/// <summary>
		/// Status
		/// </summary>
		[Column("inquiry_status")]
		[JsonProperty("inquiry_status")]
		[Indexed]
		public string inquiry_status
		{
			get => GetPropertyValue<string>((-7913210495568311720)) ?? string.Empty;
			// OnSaving compares this with "DONE" by exact, case-sensitive equality. "done" or
			// "DONE " with a trailing space don't trigger the finished handling.
			set => SetPropertyValue((-7913210495568311720), value);
		}

		/// <summary>
		/// Ziel-Datum
		/// </summary>
		[Column("inquiry_targetdate")]
		[JsonProperty("inquiry_targetdate")]
		public string inquiry_targetdate
		{
			get => GetPropertyValue<string>((-1383366190360790847)) ?? string.Empty;
			// Stored as text, while inquiry_targetdate2 below is a UnixTimestamp, so the two
			// target dates are read and written in different forms.
			set => SetPropertyValue((-1383366190360790847), value);
		}

		/// <summary>
		/// Ziel-Datum 2
		/// </summary>
		[Column("inquiry_targetdate2")]
		[JsonProperty("inquiry_targetdate2")]
		[JsonConverter(typeof(UnixTimestampWrittenOutConverter))]
		public UnixTimestamp inquiry_targetdate2
		{
			get => GetPropertyValue<UnixTimestamp>((2599004883672482854));
			set => SetPropertyValue((2599004883672482854), value);
		}

		/// <summary>
		/// Typ
		/// </summary>
		[Column("inquiry_type")]
		[JsonProperty("inquiry_type")]
		public string inquiry_type
		{
			get => GetPropertyValue<string>((-1073348851895802027)) ?? string.Empty;
			set => SetPropertyValue((-1073348851895802027), value);
		}

		/// <summary>
		/// Arbeit
		/// </summary>
		[Column("operation_id")]
		[JsonProperty("operation_id")]
		public RowIdentifier operation_id
		{
			get => GetPropertyValue<RowIdentifier>((5292564450960119962));
			set => SetPropertyValue((5292564450960119962), value);
		}

		/// <summary>
		/// Postool
		/// </summary>
		[Column("postool_id")]
		[JsonProperty("postool_id")]
		public RowIdentifier postool_id
		{
			get => GetPropertyValue<RowIdentifier>((-8230990462477713809));
			set => SetPropertyValue((-8230990462477713809), value);
		}

		/// <summary>
		/// Produkt
		/// </summary>
		[Column("product_id")]
		[JsonProperty("product_id")]
		public RowIdentifier product_id
		{
			get => GetPropertyValue<RowIdentifier>((1533110091135167939));
			// GetProduct resolves this id.
			set => SetPropertyValue((1533110091135167939), value);
		}

		/// <summary>
		/// Benutzer
		/// </summary>
		[Column("salesforce_user_id")]
		[JsonProperty("salesforce_user_id")]
		public RowIdentifier salesforce_user_id
		{
			get => GetPropertyValue<RowIdentifier>((4925675389160814442));
			// GetUser reads user_id, not this column, so no method here resolves this id.
			set => SetPropertyValue((4925675389160814442), value);
		}

		/// <summary>
		/// Kunde
		/// </summary>
		[Column("shop_id")]
		[JsonProperty("shop_id")]
		[Indexed]
		public RowIdentifier shop_id
		{
			get => GetPropertyValue<RowIdentifier>((-4296231602623516905));
			// Indexed; GetShop turns it into a ShopModel.
			set => SetPropertyValue((-4296231602623516905), value);
		}

		/// <summary>
		/// Aufgaben
		/// </summary>
		[Column("ticket_ce_id")]
		[JsonProperty("ticket_ce_id")]
		[Indexed]
		public RowIdentifier ticket_ce_id
		{
			get => GetPropertyValue<RowIdentifier>((-1220196631167124969));
			// Indexed; GetTicketCe resolves it.
			set => SetPropertyValue((-1220196631167124969), value);
		}

		/// <summary>
		/// Postool Typ
		/// </summary>
		[Column("type_postool_id")]
		[JsonProperty("type_postool_id")]
		public RowIdentifier type_postool_id
		{
			get => GetPropertyValue<RowIdentifier>((-1579078710655899449));
			set => SetPropertyValue((-1579078710655899449), value);
		}

		/// <summary>
		/// Postool Layout
		/// </summary>
		[Column("type_postool_layout_id")]
		[JsonProperty("type_postool_layout_id")]
		public RowIdentifier type_postool_layout_id
		{
			get => GetPropertyValue<RowIdentifier>((-5520005150882786054));
			// GetListTypePostoolLayout resolves this id.
			set => SetPropertyValue((-5520005150882786054), value);
		}

		/// <summary>
		/// Produkt Typ
		/// </summary>
		[Column("type_product_id")]
		[JsonProperty("type_product_id")]
		public RowIdentifier type_product_id
		{
			get => GetPropertyValue<RowIdentifier>((-6773984717925935434));
			set => SetPropertyValue((-6773984717925935434), value);
		}

		/// <summary>
		/// Produktidentifizierung
		/// </summary>
		[Column("type_product_id_10")]
		[JsonProperty("type_product_id_10")]
		public RowIdentifier type_product_id_10
		{
			get => GetPropertyValue<RowIdentifier>((4734673995392823821));
			set => SetPropertyValue((4734673995392823821), value);
		}

		/// <summary>
		/// Produkt / Beschreibung
		/// </summary>
		[Column("type_product_id_11")]
		[JsonProperty("type_product_id_11")]
		public RowIdentifier type_product_id_11
		{
			get => GetPropertyValue<RowIdentifier>((4203398659443790934));
			set => SetPropertyValue((4203398659443790934), value);
		}

		/// <summary>
		/// Öffentliche Anmerkung
		/// </summary>
		[Column("type_product_id_12")]
		[JsonProperty("type_product_id_12")]
		public RowIdentifier type_product_id_12
		{
			get => GetPropertyValue<RowIdentifier>((-1370383081853972008));
			set => SetPropertyValue((-1370383081853972008), value);
		}

		/// <summary>
		/// Produktdetails
		/// </summary>
		[Column("type_product_id_2")]
		[JsonProperty("type_product_id_2")]
		public RowIdentifier type_product_id_2
		{
			get => GetPropertyValue<RowIdentifier>((-7097110512109634756));
			set => SetPropertyValue((-7097110512109634756), value);
		}

		/// <summary>
		/// Komponenten
		/// </summary>
		[Column("type_product_id_3")]
		[JsonProperty("type_product_id_3")]
		public RowIdentifier type_product_id_3
		{
			get => GetPropertyValue<RowIdentifier>((5085540144026419934));
			set => SetPropertyValue((5085540144026419934), value);
		}

		/// <summary>
		/// Lokaler Speicherort
		/// </summary>
		[Column("type_product_id_4")]
		[JsonProperty("type_product_id_4")]
		public RowIdentifier type_product_id_4
		{
			get => GetPropertyValue<RowIdentifier>((5383622687323084118));
			set => SetPropertyValue((5383622687323084118), value);
		}

		/// <summary>
		/// Produkteigenschaften
		/// </summary>
		[Column("type_product_id_5")]
		[JsonProperty("type_product_id_5")]
		public RowIdentifier type_product_id_5
		{
			get => GetPropertyValue<RowIdentifier>((5556637212477526208));
			set => SetPropertyValue((5556637212477526208), value);
		}

		/// <summary>
		/// VIN-Nr.
		/// </summary>
		[Column("type_product_id_6")]
		[JsonProperty("type_product_id_6")]
		public RowIdentifier type_product_id_6
		{
			get => GetPropertyValue<RowIdentifier>((8487193383040158564));
			set => SetPropertyValue((8487193383040158564), value);
		}

		/// <summary>
		/// Serien-Nr.
		/// </summary>
		[Column("type_product_id_7")]
		[JsonProperty("type_product_id_7")]
		public RowIdentifier type_product_id_7
		{
			get => GetPropertyValue<RowIdentifier>((3866605989048557920));
			set => SetPropertyValue((3866605989048557920), value);
		}

		/// <summary>
		/// Produktinfo
		/// </summary>
		[Column("type_product_id_8")]
		[JsonProperty("type_product_id_8")]
		public RowIdentifier type_product_id_8
		{
			get => GetPropertyValue<RowIdentifier>((-8097396484154650540));
			set => SetPropertyValue((-8097396484154650540), value);
		}

		/// <summary>
		/// Produktspezifikation
		/// </summary>
		[Column("type_product_id_9")]
		[JsonProperty("type_product_id_9")]
		public RowIdentifier type_product_id_9
		{
			get => GetPropertyValue<RowIdentifier>((-4011153764848850972));
			set => SetPropertyValue((-4011153764848850972), value);
		}

		/// <summary>
		/// Benutzer
		/// </summary>
		[Column("user_id")]
		[JsonProperty("user_id")]
		public RowIdentifier user_id
		{
			get => GetPropertyValue<RowIdentifier>((4697893641688686072));
			// The column GetUser resolves.
			set => SetPropertyValue((4697893641688686072), value);
		}

		#endregion Columns

		/// <summary>
		/// Reads the same devision_id as GetListDivision, but asks ListDivisionService with this
		/// model's server_id instead of going through GetRelated, and returns a Division rather
		/// than a ListDivisionModel.
		/// </summary>
		public Division GetDivision()
		{
			return Wrapper.Get<ListDivisionService>().Get(devision_id, server_id);
		}

		/// <summary>
		/// Applies the status rule first and calls base.OnSaving last, so whatever the base save
		/// does sees the updated flag and finished date.
		/// </summary>
		public override void OnSaving()
		{
			// The check runs on every save, not only when the status changes. An inquiry saved
			// three times while "DONE" keeps the time of the first of those saves as its finished
			// date.
			if(inquiry_status == "DONE") {
				// Worked case: with status "DONE" and inquiry_is_finished 0, the date becomes now
				// and the flag becomes 1. If the flag is already 1, the date keeps its value.
				if (inquiry_is_finished != 1)
					inquiry_date_finished = UnixTimestamp.Now;
				// Set whenever the status is "DONE". Any other status leaves both flag and date as
				// they are, so moving an inquiry away from "DONE" does not clear them.
				inquiry_is_finished = 1;
			}
			base.OnSaving();
		}

		/// <summary>
		/// Links a user address to the inquiry and copies that address's delivery data into this
		/// row, so the delivery columns can be read without another lookup.
		/// </summary>
		public void SetDeliveryUserAddress(RowIdentifier user_address_id)
		{
			// Assigned before the lookup, so the new id is kept even when the lookup returns null.
			inquiry_delivery_user_address_id = user_address_id;
			// Uses this model's own server_id, so the address is looked up on the same server as
			// the inquiry.
			var addr = Wrapper.Get<UserAddressService>().GetById(server_id, user_address_id);
			// When no address is found, the copied columns keep their earlier values, which can
			// belong to a previously linked address while the id already names the new one.
			if (addr != null)
			{
				// These values are copied at call time, so later edits to the address record don't
				// reach the inquiry until this method runs again. A null name copied here reads
				// back as "" through the string getters.
				inquiry_delivery_name = addr.user_address_name;
				inquiry_delivery_name_more = addr.user_address_name_more;
				inquiry_delivery_addr_zip = addr.user_address_addr_zip;
				inquiry_delivery_addr_city = addr.user_address_addr_city;
				inquiry_delivery_addr_street = addr.user_address_addr_street;
				inquiry_delivery_addr_street2 = addr.user_address_addr_street2;
				// The country and state identifiers are copied as they stand, without checking
				// that the state belongs to the country.
				inquiry_delivery_addr_country_id = addr.user_address_addr_country_id;
				inquiry_delivery_addr_country_state_id = addr.user_address_addr_country_state_id;
			}
		}
	}
}
