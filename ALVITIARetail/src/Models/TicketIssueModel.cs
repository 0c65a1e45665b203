/*
 * Maps one row of the ticket_issue table onto a model whose typed column properties all read and
 * write through the base model's hashed value store, and adds form behaviour on top of it. Related
 * status, shop and division rows are looked up through the stored foreign keys. The status row
 * then drives the header title, list-cell rendering and the timestamps written at save time, while
 * the header badge comes from the issue's action rows. Form fields that are not table columns live
 * as TicketIssueData rows in a lazily loaded cache: SetVirtualField adds or updates entries, and
 * OnSavedAsync writes dirty or re-parented entries after the issue itself is saved. A
 * changed-field dictionary records edits between saves, and the IIndexedObject members route named
 * property access through the same form-field lookup.
 */
using ALVITIA.Expressions;
using ALVITIA.Forms;
using ALVITIA.Network.Http;
using ALVITIA.Retail;
using ALVITIA.Standard;
using ALVITIA.Standard.Attributes;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using Table = ALVITIA.Models.TicketIssueTable;


namespace ALVITIA.Models
{
	/// <summary>
	/// Ticket Issue / Fall / Nachricht
	/// </summary>
	[ALVITIA.Standard.Attributes.Table("ticket_issue")]
	public sealed class TicketIssueModel : ALVITIA.DatabaseSchema.Model<Table>
		, IFormEntity
		, IOptionConvertible
		, ALVITIA.DatabaseSchema.IIndexedObject
	{
		/// <summary>
		/// Single stem reported through IIndexedObject.PropertyPrefixes; SearchField strips the
		/// matching 'ticket_issue_' prefix from incoming names.
		/// </summary>
		private static ImmutableArray<string> _property_prefixes = new string[] { "ticket_issue" }.ToImmutableArray();


		#region Private/internal constructors
		/// <summary>
		/// Lets callers pass complete ModelParameters; the base class interprets the mode and
		/// identifiers they carry.
		/// </summary>
		public TicketIssueModel(ALVITIA.DatabaseSchema.ModelParameters parameters) : base(parameters)
		{
		}

		/// <summary>
		/// Private parameterless path that always starts a new row by passing
		/// ModelCreationMode.CreateNew, with no server or row id.
		/// </summary>
		private TicketIssueModel() : base(new ALVITIA.DatabaseSchema.ModelParameters
		{
			Mode = ALVITIA.DatabaseSchema.ModelCreationMode.CreateNew
		})
		{
		}

		/// <summary>
		/// Newtonsoft.Json calls this constructor when deserializing, so only server_id and id come
		/// in here. Every other column is then filled through the JsonProperty setters below, which
		/// write into the base value store.
		/// </summary>
		[JsonConstructor]
		private TicketIssueModel([JsonProperty]ServerIdentifier server_id, [JsonProperty]RowIdentifier id) : base(new ALVITIA.DatabaseSchema.ModelParameters
		{
			Mode = ALVITIA.DatabaseSchema.ModelCreationMode.Deserialized,
			server_id = server_id,
			id = id
		})
		{
		}
		#endregion Private/internal constructors


		#region Automatic code
		/// <summary>
		/// Das Electronic Town System Gespräch (TicketIssue) mit den verknüpften Daten vom zugehörigen Ticket ...
		/// Ermittelt das Electronic Town System Gespräch-Status (TicketStatus) Datenzeilenobjekt.
		/// </summary>
		public TicketStatusModel GetTicketStatus()
		{
			// GetRelated resolves the row the status id points to. A null result and an empty
			// result both return null, and if several rows come back only the first is kept.
			var results = GetRelated<TicketStatusModel>(ticket_issue_ticket_status_id);
			if (results == null)
			{
				return null;
			} else
			{
				return results.FirstOrDefault();
			}
		}

		/// <summary>
		/// Das Electronic Town System Gespräch (TicketIssue) mit den verknüpften Daten vom zugehörigen Mitarbeiter ...
		/// Ermittelt das Electronic Town System Mitarbeiter (Shop) Datenzeilenobjekt.
		/// </summary>
		public ShopModel GetShop()
		{
			// Same lookup pattern as GetTicketStatus, keyed by ticket_issue_shop_id.
			var results = GetRelated<ShopModel>(ticket_issue_shop_id);
			if (results == null)
			{
				return null;
			} else
			{
				return results.FirstOrDefault();
			}
		}

		/// <summary>
		/// Das Electronic Town System Gespräch (TicketIssue) mit den verknüpften Daten vom zugehörigen Ressort ...
		/// Ermittelt das Electronic Town System Ressort (DescribingList) Datenzeilenobjekt.
		/// </summary>
		public ListDivisionModel GetListDivision()
		{
			// Same lookup pattern again, keyed by ticket_issue_division_id.
			var results = GetRelated<ListDivisionModel>(ticket_issue_division_id);
			if (results == null)
			{
				return null;
			} else
			{
				return results.FirstOrDefault();
			}
		}


		/// <summary>
		/// Stored as an unsigned integer and serialized through UnsignedIntConverter, like the
		/// other flag-style uint columns in this class.
		/// </summary>
		[Column("_is_not_yet_explicitly_saved"), JsonProperty("_is_not_yet_explicitly_saved"), JsonConverter(typeof(ALVITIA.Standard.JsonConverters.UnsignedIntConverter))]
		public uint _is_not_yet_explicitly_saved
		{
			get
			{
				// Each column property reads and writes the value store under one fixed
				// PropertyNameHash key. The getter and setter of a property must use the same key,
				// or a value written through one would not be read back through the other.
				return GetPropertyValue<uint>((PropertyNameHash)1898378865607005756L);
			}
			set
			{
				SetPropertyValue((PropertyNameHash)1898378865607005756L, value);
			}
		}

		/// <summary>
		/// Aktionen: aktuelle Box Fotos gemacht (nein/ja)
		/// </summary>
		[Column("ticket_issue_action_status_delivery"), JsonProperty("ticket_issue_action_status_delivery")]
		public string ticket_issue_action_status_delivery
		{
			get
			{
				// String getters turn a missing value into String.Empty, so this property never
				// returns null. The setter stores whatever it is given, including null.
				return GetPropertyValue<string>((PropertyNameHash)1389045512974542574L) ?? String.Empty;
			}
			set
			{
				SetPropertyValue((PropertyNameHash)1389045512974542574L, value);
			}
		}

		/// <summary>
		/// Aktionen: Identifikation DONE (FALSE / NOT OK / OK)
		/// </summary>
		[Column("ticket_issue_action_status_done"), JsonProperty("ticket_issue_action_status_done")]
		public string ticket_issue_action_status_done
		{
			get
			{
				// unchecked turns off overflow checking for the conversion of this negative long
				// literal to PropertyNameHash. The setter below uses the identical wrapped key.
				return GetPropertyValue<string>(unchecked((PropertyNameHash)(-1529870020121512068L))) ?? String.Empty;
			}
			set
			{
				SetPropertyValue(unchecked((PropertyNameHash)(-1529870020121512068L)), value);
			}
		}

		/// <summary>
		/// Aktionen: Identifikation DRIVE (FALSE / NOT OK / OK)
		/// </summary>
		[Column("ticket_issue_action_status_drive"), JsonProperty("ticket_issue_action_status_drive")]
		public string ticket_issue_action_status_drive
		{
			get
			{
				return GetPropertyValue<string>(unchecked((PropertyNameHash)(-4070128631909061748L))) ?? String.Empty;
			}
			set
			{
				SetPropertyValue(unchecked((PropertyNameHash)(-4070128631909061748L)), value);
			}
		}

		/// <summary>
		/// Aktionen: Foto
		/// </summary>
		[Column("ticket_issue_action_status_photo"), JsonProperty("ticket_issue_action_status_photo")]
		public string ticket_issue_action_status_photo
		{
			get
			{
				return GetPropertyValue<string>(unchecked((PropertyNameHash)(-1984679483091575961L))) ?? String.Empty;
			}
			set
			{
				SetPropertyValue(unchecked((PropertyNameHash)(-1984679483091575961L)), value);
			}
		}

		/// <summary>
		/// Aktionen: Identifikation PICKUP (FALSE / NOT OK / OK)
		/// </summary>
		[Column("ticket_issue_action_status_pickup"), JsonProperty("ticket_issue_action_status_pickup")]
		public string ticket_issue_action_status_pickup
		{
			get
			{
				// The action status columns are free text in this model. GetHeaderStatus does not
				// read them; it reads the status of each TicketAction row instead.
				return GetPropertyValue<string>((PropertyNameHash)2510576346196101115L) ?? String.Empty;
			}
			set
			{
				SetPropertyValue((PropertyNameHash)2510576346196101115L, value);
			}
		}

		/// <summary>
		/// Aktionen: Notes
		/// </summary>
		[Column("ticket_issue_action_status_text"), JsonProperty("ticket_issue_action_status_text")]
		public string ticket_issue_action_status_text
		{
			get
			{
				return GetPropertyValue<string>(unchecked((PropertyNameHash)(-2034838606089372132L))) ?? String.Empty;
			}
			set
			{
				SetPropertyValue(unchecked((PropertyNameHash)(-2034838606089372132L)), value);
			}
		}

		/// <summary>
		/// Aktionen: Box erfolgreich zugestellt am
		/// </summary>
		[Column("ticket_issue_action_time_delivery"), JsonProperty("ticket_issue_action_time_delivery"), JsonConverter(typeof(ALVITIA.Standard.JsonConverters.UnixTimestampWrittenOutConverter))]
		public velvifen.UnixTimestamp ticket_issue_action_time_delivery
		{
			get
			{
				// Timestamp getters have no fallback and return the stored value as is. JSON reads
				// and writes go through UnixTimestampWrittenOutConverter.
				return GetPropertyValue<velvifen.UnixTimestamp>((PropertyNameHash)602132724082029032L);
			}
			set
			{
				SetPropertyValue((PropertyNameHash)602132724082029032L, value);
			}
		}

		/// <summary>
		/// Aktionen: Timestamp Details
		/// </summary>
		[Column("ticket_issue_action_time_done"), JsonProperty("ticket_issue_action_time_done"), JsonConverter(typeof(ALVITIA.Standard.JsonConverters.UnixTimestampWrittenOutConverter))]
		public velvifen.UnixTimestamp ticket_issue_action_time_done
		{
			get
			{
				return GetPropertyValue<velvifen.UnixTimestamp>(unchecked((PropertyNameHash)(-4410130404126710718L)));
			}
			set
			{
				SetPropertyValue(unchecked((PropertyNameHash)(-4410130404126710718L)), value);
			}
		}

		/// <summary>
		/// Aktionen: Timestamp Details
		/// </summary>
		[Column("ticket_issue_action_time_drive"), JsonProperty("ticket_issue_action_time_drive"), JsonConverter(typeof(ALVITIA.Standard.JsonConverters.UnixTimestampWrittenOutConverter))]
		public velvifen.UnixTimestamp ticket_issue_action_time_drive
		{
			get
			{
				return GetPropertyValue<velvifen.UnixTimestamp>((PropertyNameHash)5728567580060207405L);
			}
			set
			{
				SetPropertyValue((PropertyNameHash)5728567580060207405L, value);
			}
		}

		/// <summary>
		/// Aktionen: Foto gemacht am
		/// </summary>
		[Column("ticket_issue_action_time_photo"), JsonProperty("ticket_issue_action_time_photo"), JsonConverter(typeof(ALVITIA.Standard.JsonConverters.UnixTimestampWrittenOutConverter))]
		public velvifen.UnixTimestamp ticket_issue_action_time_photo
		{
			get
			{
				return GetPropertyValue<velvifen.UnixTimestamp>((PropertyNameHash)6747712384043138985L);
			}
			set
			{
				SetPropertyValue((PropertyNameHash)6747712384043138985L, value);
			}
		}

		/// <summary>
		/// Aktionen: Timestamp Details
		/// </summary>
		[Column("ticket_issue_action_time_pickup"), JsonProperty("ticket_issue_action_time_pickup"), JsonConverter(typeof(ALVITIA.Standard.JsonConverters.UnixTimestampWrittenOutConverter))]
		public velvifen.UnixTimestamp ticket_issue_action_time_pickup
		{
			get
			{
				return GetPropertyValue<velvifen.UnixTimestamp>(unchecked((PropertyNameHash)(-7331835947007758242L)));
			}
			set
			{
				SetPropertyValue(unchecked((PropertyNameHash)(-7331835947007758242L)), value);
			}
		}

		/// <summary>
		/// Aktionen: Text gemacht am
		/// </summary>
		[Column("ticket_issue_action_time_text"), JsonProperty("ticket_issue_action_time_text"), JsonConverter(typeof(ALVITIA.Standard.JsonConverters.UnixTimestampWrittenOutConverter))]
		public velvifen.UnixTimestamp ticket_issue_action_time_text
		{
			get
			{
				return GetPropertyValue<velvifen.UnixTimestamp>((PropertyNameHash)4052872054649861109L);
			}
			set
			{
				SetPropertyValue((PropertyNameHash)4052872054649861109L, value);
			}
		}

		/// <summary>
		/// Allgemeine Daten: Budget
		/// </summary>
		[Column("ticket_issue_budget"), JsonProperty("ticket_issue_budget")]
		public string ticket_issue_budget
		{
			get
			{
				// The budget is kept as text, and nothing in this class parses it as a number.
				return GetPropertyValue<string>((PropertyNameHash)356315478841844722L) ?? String.Empty;
			}
			set
			{
				SetPropertyValue((PropertyNameHash)356315478841844722L, value);
			}
		}

		/// <summary>
		/// Electronic Town System Gespräch abgearbeitet Checkbox
		/// </summary>
		[Column("ticket_issue_check"), JsonProperty("ticket_issue_check"), JsonConverter(typeof(ALVITIA.Standard.JsonConverters.UnsignedIntConverter))]
		public uint ticket_issue_check
		{
			get
			{
				// The checkbox state is held as an unsigned integer rather than a bool, matching
				// the UnsignedIntConverter used for its JSON form.
				return GetPropertyValue<uint>((PropertyNameHash)1340009260155551116L);
			}
			set
			{
				SetPropertyValue((PropertyNameHash)1340009260155551116L, value);
			}
		}

		/// <summary>
		/// Electronic Town System Gespräch-Prüfung abgeschlossen am
		/// </summary>
		[Column("ticket_issue_check_date"), JsonProperty("ticket_issue_check_date"), JsonConverter(typeof(ALVITIA.Standard.JsonConverters.UnixTimestampWrittenOutConverter))]
		public velvifen.UnixTimestamp ticket_issue_check_date
		{
			get
			{
				return GetPropertyValue<velvifen.UnixTimestamp>(unchecked((PropertyNameHash)(-5433599464356818739L)));
			}
			set
			{
				SetPropertyValue(unchecked((PropertyNameHash)(-5433599464356818739L)), value);
			}
		}

		/// <summary>
		/// Allgemeine Daten: Tätigkeitsbeginn
		/// </summary>
		[Column("ticket_issue_checkin_time"), JsonProperty("ticket_issue_checkin_time"), JsonConverter(typeof(ALVITIA.Standard.JsonConverters.UnixTimestampWrittenOutConverter))]
		public velvifen.UnixTimestamp ticket_issue_checkin_time
		{
			get
			{
				return GetPropertyValue<velvifen.UnixTimestamp>((PropertyNameHash)2756824915098330762L);
			}
			set
			{
				SetPropertyValue((PropertyNameHash)2756824915098330762L, value);
			}
		}

		/// <summary>
		/// Allgemeine Daten: Tätigkeitsende
		/// </summary>
		[Column("ticket_issue_checkout_time"), JsonProperty("ticket_issue_checkout_time"), JsonConverter(typeof(ALVITIA.Standard.JsonConverters.UnixTimestampWrittenOutConverter))]
		public velvifen.UnixTimestamp ticket_issue_checkout_time
		{
			get
			{
				return GetPropertyValue<velvifen.UnixTimestamp>((PropertyNameHash)7356442339947646047L);
			}
			set
			{
				SetPropertyValue((PropertyNameHash)7356442339947646047L, value);
			}
		}

		/// <summary>
		/// Allgemeine Daten: Kostenstelle
		/// </summary>
		[Column("ticket_issue_cost_center"), JsonProperty("ticket_issue_cost_center")]
		public string ticket_issue_cost_center
		{
			get
			{
				return GetPropertyValue<string>((PropertyNameHash)5854436250423037725L) ?? String.Empty;
			}
			set
			{
				SetPropertyValue((PropertyNameHash)5854436250423037725L, value);
			}
		}

		/// <summary>
		/// Kosten - in Arbeitsstunden
		/// </summary>
		[Column("ticket_issue_costs"), JsonProperty("ticket_issue_costs"), JsonConverter(typeof(ALVITIA.Standard.JsonConverters.NullableDoubleConverter))]
		public double? ticket_issue_costs
		{
			get
			{
				// Nullable double, so null stays distinct from 0; NullableDoubleConverter handles
				// the JSON form.
				return GetPropertyValue<double?>((PropertyNameHash)5504626962524717470L);
			}
			set
			{
				SetPropertyValue((PropertyNameHash)5504626962524717470L, value);
			}
		}

		/// <summary>
		/// Kosten: Kosten für fremd vergebene Leistungen
		/// </summary>
		[Column("ticket_issue_costs_external"), JsonProperty("ticket_issue_costs_external"), JsonConverter(typeof(ALVITIA.Standard.JsonConverters.NullableDoubleConverter))]
		public double? ticket_issue_costs_external
		{
			get
			{
				return GetPropertyValue<double?>((PropertyNameHash)5326106046489868453L);
			}
			set
			{
				SetPropertyValue((PropertyNameHash)5326106046489868453L, value);
			}
		}

		/// <summary>
		/// Kosten: Wurden die Kosten für fremd vergebene Leistungen genehmigt?
		/// </summary>
		[Column("ticket_issue_costs_external_is_approved"), JsonProperty("ticket_issue_costs_external_is_approved"), JsonConverter(typeof(ALVITIA.Standard.JsonConverters.UnsignedIntConverter))]
		public uint ticket_issue_costs_external_is_approved
		{
			get
			{
				// Approval flag held as an unsigned integer, separate from
				// ticket_issue_costs_is_approved for the internal costs.
				return GetPropertyValue<uint>(unchecked((PropertyNameHash)(-2330356120870078947L)));
			}
			set
			{
				SetPropertyValue(unchecked((PropertyNameHash)(-2330356120870078947L)), value);
			}
		}

		/// <summary>
		/// Kosten: Wurden die Kosten genehmigt?
		/// </summary>
		[Column("ticket_issue_costs_is_approved"), JsonProperty("ticket_issue_costs_is_approved"), JsonConverter(typeof(ALVITIA.Standard.JsonConverters.UnsignedIntConverter))]
		public uint ticket_issue_costs_is_approved
		{
			get
			{
				return GetPropertyValue<uint>((PropertyNameHash)8061576062130311857L);
			}
			set
			{
				SetPropertyValue((PropertyNameHash)8061576062130311857L, value);
			}
		}

		/// <summary>
		/// Zeitplanung: Aufwand geschätzt
		/// </summary>
		[Column("ticket_issue_date_estimated"), JsonProperty("ticket_issue_date_estimated")]
		public string ticket_issue_date_estimated
		{
			get
			{
				// Unlike the timestamp date columns, the estimated and target dates are plain
				// strings.
				return GetPropertyValue<string>((PropertyNameHash)4204945189271809941L) ?? String.Empty;
			}
			set
			{
				SetPropertyValue((PropertyNameHash)4204945189271809941L, value);
			}
		}

		/// <summary>
		/// Zeitplanung: Tätigkeit fertiggestellt am
		/// </summary>
		[Column("ticket_issue_date_finished"), JsonProperty("ticket_issue_date_finished"), JsonConverter(typeof(ALVITIA.Standard.JsonConverters.UnixTimestampWrittenOutConverter))]
		public velvifen.UnixTimestamp ticket_issue_date_finished
		{
			get
			{
				// One of the ticket_issue_date_* timestamp columns that the name-built writes in
				// OnSaving can reach. For example, a status type or name that lowercases to
				// 'finished' builds 'ticket_issue_date_finished', which matches this column.
				return GetPropertyValue<velvifen.UnixTimestamp>(unchecked((PropertyNameHash)(-1606361594804392547L)));
			}
			set
			{
				SetPropertyValue(unchecked((PropertyNameHash)(-1606361594804392547L)), value);
			}
		}

		/// <summary>
		/// Zeitplanung: Beladung erfolgt am
		/// </summary>
		[Column("ticket_issue_date_load"), JsonProperty("ticket_issue_date_load"), JsonConverter(typeof(ALVITIA.Standard.JsonConverters.UnixTimestampWrittenOutConverter))]
		public velvifen.UnixTimestamp ticket_issue_date_load
		{
			get
			{
				return GetPropertyValue<velvifen.UnixTimestamp>((PropertyNameHash)2317704960032842536L);
			}
			set
			{
				SetPropertyValue((PropertyNameHash)2317704960032842536L, value);
			}
		}

		/// <summary>
		/// Zeitplanung: Soll-Zeit
		/// </summary>
		[Column("ticket_issue_date_target"), JsonProperty("ticket_issue_date_target")]
		public string ticket_issue_date_target
		{
			get
			{
				return GetPropertyValue<string>((PropertyNameHash)1810100317039937714L) ?? String.Empty;
			}
			set
			{
				SetPropertyValue((PropertyNameHash)1810100317039937714L, value);
			}
		}

		/// <summary>
		/// Lieferadresse: Ort
		/// </summary>
		[Column("ticket_issue_delivery_addr_city"), JsonProperty("ticket_issue_delivery_addr_city")]
		public string ticket_issue_delivery_addr_city
		{
			get
			{
				return GetPropertyValue<string>((PropertyNameHash)8420806406141537471L) ?? String.Empty;
			}
			set
			{
				SetPropertyValue((PropertyNameHash)8420806406141537471L, value);
			}
		}

		/// <summary>
		/// Lieferadresse: Land
		/// 
		/// Referenz auf TownFCountry.town_addr_country_id UND IDS_SITEEXEC.ids_country_id
		/// </summary>
		[Column("ticket_issue_delivery_addr_country_id"), JsonProperty("ticket_issue_delivery_addr_country_id")]
		public ALVITIA.Standard.RowIdentifier ticket_issue_delivery_addr_country_id
		{
			get
			{
				// Holds only the referenced row id. This class defines no GetRelated accessor for
				// it, unlike status, shop and division.
				return GetPropertyValue<ALVITIA.Standard.RowIdentifier>(unchecked((PropertyNameHash)(-7246599162923336785L)));
			}
			set
			{
				SetPropertyValue(unchecked((PropertyNameHash)(-7246599162923336785L)), value);
			}
		}

		/// <summary>
		/// Lieferadresse: Bundesland
		/// 
		/// Referenz auf TownFCountry.town_addr_country_state_id UND IDS_SITEEXEC.ids_country_state_id
		/// </summary>
		[Column("ticket_issue_delivery_addr_country_state_id"), JsonProperty("ticket_issue_delivery_addr_country_state_id")]
		public ALVITIA.Standard.RowIdentifier ticket_issue_delivery_addr_country_state_id
		{
			get
			{
				return GetPropertyValue<ALVITIA.Standard.RowIdentifier>(unchecked((PropertyNameHash)(-3211584184460529148L)));
			}
			set
			{
				SetPropertyValue(unchecked((PropertyNameHash)(-3211584184460529148L)), value);
			}
		}

		/// <summary>
		/// Lieferadresse: Straße
		/// </summary>
		[Column("ticket_issue_delivery_addr_street"), JsonProperty("ticket_issue_delivery_addr_street")]
		public string ticket_issue_delivery_addr_street
		{
			get
			{
				return GetPropertyValue<string>(unchecked((PropertyNameHash)(-4132988992604814019L))) ?? String.Empty;
			}
			set
			{
				SetPropertyValue(unchecked((PropertyNameHash)(-4132988992604814019L)), value);
			}
		}

		/// <summary>
		/// Lieferadresse: Straße2
		/// </summary>
		[Column("ticket_issue_delivery_addr_street2"), JsonProperty("ticket_issue_delivery_addr_street2")]
		public string ticket_issue_delivery_addr_street2
		{
			get
			{
				return GetPropertyValue<string>(unchecked((PropertyNameHash)(-6266183196175829118L))) ?? String.Empty;
			}
			set
			{
				SetPropertyValue(unchecked((PropertyNameHash)(-6266183196175829118L)), value);
			}
		}

		/// <summary>
		/// Lieferadresse: Postleitzahl
		/// </summary>
		[Column("ticket_issue_delivery_addr_zip"), JsonProperty("ticket_issue_delivery_addr_zip")]
		public string ticket_issue_delivery_addr_zip
		{
			get
			{
				return GetPropertyValue<string>((PropertyNameHash)4189982052323069201L) ?? String.Empty;
			}
			set
			{
				SetPropertyValue((PropertyNameHash)4189982052323069201L, value);
			}
		}

		/// <summary>
		/// Lieferadresse: Lieferfirma
		/// </summary>
		[Column("ticket_issue_delivery_company_id"), JsonProperty("ticket_issue_delivery_company_id")]
		public ALVITIA.Standard.RowIdentifier ticket_issue_delivery_company_id
		{
			get
			{
				// The delivery, pickup and preparation company columns each store a row id only,
				// with no accessor in this class.
				return GetPropertyValue<ALVITIA.Standard.RowIdentifier>((PropertyNameHash)6973171753635581547L);
			}
			set
			{
				SetPropertyValue((PropertyNameHash)6973171753635581547L, value);
			}
		}

		/// <summary>
		/// Lieferadresse: Name
		/// </summary>
		[Column("ticket_issue_delivery_name"), JsonProperty("ticket_issue_delivery_name")]
		public string ticket_issue_delivery_name
		{
			get
			{
				return GetPropertyValue<string>(unchecked((PropertyNameHash)(-3608649386890137160L))) ?? String.Empty;
			}
			set
			{
				SetPropertyValue(unchecked((PropertyNameHash)(-3608649386890137160L)), value);
			}
		}

		/// <summary>
		/// Lieferadresse: Name
		/// </summary>
		[Column("ticket_issue_delivery_name_more"), JsonProperty("ticket_issue_delivery_name_more")]
		public string ticket_issue_delivery_name_more
		{
			get
			{
				return GetPropertyValue<string>(unchecked((PropertyNameHash)(-1504164575399319174L))) ?? String.Empty;
			}
			set
			{
				SetPropertyValue(unchecked((PropertyNameHash)(-1504164575399319174L)), value);
			}
		}

		/// <summary>
		/// Lieferadresse: Lieferung
		/// </summary>
		[Column("ticket_issue_delivery_type"), JsonProperty("ticket_issue_delivery_type")]
		public string ticket_issue_delivery_type
		{
			get
			{
				return GetPropertyValue<string>(unchecked((PropertyNameHash)(-7965314207398502960L))) ?? String.Empty;
			}
			set
			{
				SetPropertyValue(unchecked((PropertyNameHash)(-7965314207398502960L)), value);
			}
		}

		/// <summary>
		/// Lieferadresse: Lieferadresse
		/// </summary>
		[Column("ticket_issue_delivery_user_address_id"), JsonProperty("ticket_issue_delivery_user_address_id")]
		public ALVITIA.Standard.RowIdentifier ticket_issue_delivery_user_address_id
		{
			get
			{
				return GetPropertyValue<ALVITIA.Standard.RowIdentifier>(unchecked((PropertyNameHash)(-8633794536712400059L)));
			}
			set
			{
				SetPropertyValue(unchecked((PropertyNameHash)(-8633794536712400059L)), value);
			}
		}

		/// <summary>
		/// Problembeschreibung / Themenbeschreibung / Aufgabenstellung
		/// </summary>
		[Column("ticket_issue_description"), JsonProperty("ticket_issue_description")]
		public string ticket_issue_description
		{
			get
			{
				return GetPropertyValue<string>((PropertyNameHash)5535669390845025336L) ?? String.Empty;
			}
			set
			{
				SetPropertyValue((PropertyNameHash)5535669390845025336L, value);
			}
		}

		/// <summary>
		/// Lieferadresse: DfD Bestellreferenz
		/// </summary>
		[Column("ticket_issue_dfd_order_id"), JsonProperty("ticket_issue_dfd_order_id")]
		public string ticket_issue_dfd_order_id
		{
			get
			{
				return GetPropertyValue<string>(unchecked((PropertyNameHash)(-7449903321991834310L))) ?? String.Empty;
			}
			set
			{
				SetPropertyValue(unchecked((PropertyNameHash)(-7449903321991834310L)), value);
			}
		}

		/// <summary>
		/// Ressort: Ressort
		/// 
		/// Distribution Criterium for the list of unassigned issues
		/// </summary>
		[Column("ticket_issue_division_id"), JsonProperty("ticket_issue_division_id"), Indexed]
		public ALVITIA.Standard.RowIdentifier ticket_issue_division_id
		{
			get
			{
				// One of the columns marked Indexed. GetListDivision resolves the row this id
				// refers to.
				return GetPropertyValue<ALVITIA.Standard.RowIdentifier>((PropertyNameHash)5374855531901883406L);
			}
			set
			{
				SetPropertyValue((PropertyNameHash)5374855531901883406L, value);
			}
		}

		/// <summary>
		/// Kosten und Verrechnung: Einsatzdauer
		/// </summary>
		[Column("ticket_issue_duration"), JsonProperty("ticket_issue_duration"), JsonConverter(typeof(ALVITIA.Standard.JsonConverters.UnsignedIntConverter))]
		public uint ticket_issue_duration
		{
			get
			{
				// The duration is an unsigned integer, so it cannot hold negative values.
				return GetPropertyValue<uint>(unchecked((PropertyNameHash)(-2647863166561681096L)));
			}
			set
			{
				SetPropertyValue(unchecked((PropertyNameHash)(-2647863166561681096L)), value);
			}
		}

		/// <summary>
		/// Allgemeine Daten: Nicht Verrechnet
		/// </summary>
		[Column("ticket_issue_extrabilling"), JsonProperty("ticket_issue_extrabilling")]
		public string ticket_issue_extrabilling
		{
			get
			{
				return GetPropertyValue<string>((PropertyNameHash)8642532348456134171L) ?? String.Empty;
			}
			set
			{
				SetPropertyValue((PropertyNameHash)8642532348456134171L, value);
			}
		}

		/// <summary>
		/// Zeitplanung: Tätigkeit abgeschlossen
		/// </summary>
		[Column("ticket_issue_is_finished"), JsonProperty("ticket_issue_is_finished"), JsonConverter(typeof(ALVITIA.Standard.JsonConverters.UnsignedIntConverter))]
		public uint ticket_issue_is_finished
		{
			get
			{
				return GetPropertyValue<uint>((PropertyNameHash)1603927925601173574L);
			}
			set
			{
				SetPropertyValue((PropertyNameHash)1603927925601173574L, value);
			}
		}

		/// <summary>
		/// Layout: Drucken
		/// </summary>
		[Column("ticket_issue_is_print"), JsonProperty("ticket_issue_is_print"), JsonConverter(typeof(ALVITIA.Standard.JsonConverters.UnsignedIntConverter))]
		public uint ticket_issue_is_print
		{
			get
			{
				return GetPropertyValue<uint>((PropertyNameHash)8539028493005471320L);
			}
			set
			{
				SetPropertyValue((PropertyNameHash)8539028493005471320L, value);
			}
		}

		/// <summary>
		/// Allgemeine Daten: Ersatzteile
		/// </summary>
		[Column("ticket_issue_material_required"), JsonProperty("ticket_issue_material_required")]
		public string ticket_issue_material_required
		{
			get
			{
				return GetPropertyValue<string>(unchecked((PropertyNameHash)(-4099100792460362342L))) ?? String.Empty;
			}
			set
			{
				SetPropertyValue(unchecked((PropertyNameHash)(-4099100792460362342L)), value);
			}
		}

		/// <summary>
		/// Rücktransport: Rückholfirma
		/// </summary>
		[Column("ticket_issue_pickup_company_id"), JsonProperty("ticket_issue_pickup_company_id")]
		public ALVITIA.Standard.RowIdentifier ticket_issue_pickup_company_id
		{
			get
			{
				return GetPropertyValue<ALVITIA.Standard.RowIdentifier>(unchecked((PropertyNameHash)(-7117941428389116444L)));
			}
			set
			{
				SetPropertyValue(unchecked((PropertyNameHash)(-7117941428389116444L)), value);
			}
		}

		/// <summary>
		/// Rücktransport: Rückholung
		/// </summary>
		[Column("ticket_issue_pickup_type"), JsonProperty("ticket_issue_pickup_type")]
		public string ticket_issue_pickup_type
		{
			get
			{
				return GetPropertyValue<string>((PropertyNameHash)6911221497003735537L) ?? String.Empty;
			}
			set
			{
				SetPropertyValue((PropertyNameHash)6911221497003735537L, value);
			}
		}

		/// <summary>
		/// Zeitplanung: Einsatzdatum
		/// </summary>
		[Column("ticket_issue_planned_date"), JsonProperty("ticket_issue_planned_date"), JsonConverter(typeof(ALVITIA.Standard.JsonConverters.UnixTimestampWrittenOutConverter))]
		public velvifen.UnixTimestamp ticket_issue_planned_date
		{
			get
			{
				return GetPropertyValue<velvifen.UnixTimestamp>(unchecked((PropertyNameHash)(-4231548892301563493L)));
			}
			set
			{
				SetPropertyValue(unchecked((PropertyNameHash)(-4231548892301563493L)), value);
			}
		}

		/// <summary>
		/// Zeitplanung: Aufwandplanungsguid
		/// </summary>
		[Column("ticket_issue_planned_tourplanner_tour_guid"), JsonProperty("ticket_issue_planned_tourplanner_tour_guid"), Indexed]
		public string ticket_issue_planned_tourplanner_tour_guid
		{
			get
			{
				// An indexed string column; the getter returns String.Empty when nothing is
				// stored.
				return GetPropertyValue<string>(unchecked((PropertyNameHash)(-2484141811268606790L))) ?? String.Empty;
			}
			set
			{
				SetPropertyValue(unchecked((PropertyNameHash)(-2484141811268606790L)), value);
			}
		}

		/// <summary>
		/// Zeitplanung: Geplant für Mitarbeiter
		/// </summary>
		[Column("ticket_issue_planned_user_id"), JsonProperty("ticket_issue_planned_user_id"), Indexed]
		public ALVITIA.Standard.RowIdentifier ticket_issue_planned_user_id
		{
			get
			{
				// Indexed row id of the planned user. Nothing in this class resolves it.
				return GetPropertyValue<ALVITIA.Standard.RowIdentifier>((PropertyNameHash)2620142425405036350L);
			}
			set
			{
				SetPropertyValue((PropertyNameHash)2620142425405036350L, value);
			}
		}

		/// <summary>
		/// POS-Tools: Zustand Datenbank snap-in Ausstatung wichtig
		/// </summary>
		[Column("ticket_issue_postool_condition1"), JsonProperty("ticket_issue_postool_condition1")]
		public string ticket_issue_postool_condition1
		{
			get
			{
				// Unlike the other string columns, this getter has no String.Empty fallback, so it
				// can return null.
				return GetPropertyValue<string>((PropertyNameHash)2966133753953500025L);
			}
			set
			{
				SetPropertyValue((PropertyNameHash)2966133753953500025L, value);
			}
		}

		/// <summary>
		/// POS-Tools: POS-Tool
		/// </summary>
		[Column("ticket_issue_postool_id1"), JsonProperty("ticket_issue_postool_id1")]
		public ALVITIA.Standard.RowIdentifier ticket_issue_postool_id1
		{
			get
			{
				// The four POS-tool slots, like the four product and type slots further down, are
				// independent columns. Nothing in this class treats them as a list.
				return GetPropertyValue<ALVITIA.Standard.RowIdentifier>(unchecked((PropertyNameHash)(-1895469804453202533L)));
			}
			set
			{
				SetPropertyValue(unchecked((PropertyNameHash)(-1895469804453202533L)), value);
			}
		}

		/// <summary>
		/// POS-Tools: POS-Tool
		/// </summary>
		[Column("ticket_issue_postool_id2"), JsonProperty("ticket_issue_postool_id2")]
		public ALVITIA.Standard.RowIdentifier ticket_issue_postool_id2
		{
			get
			{
				return GetPropertyValue<ALVITIA.Standard.RowIdentifier>((PropertyNameHash)1650317344352847348L);
			}
			set
			{
				SetPropertyValue((PropertyNameHash)1650317344352847348L, value);
			}
		}

		/// <summary>
		/// POS-Tools: POS-Tool
		/// </summary>
		[Column("ticket_issue_postool_id3"), JsonProperty("ticket_issue_postool_id3")]
		public ALVITIA.Standard.RowIdentifier ticket_issue_postool_id3
		{
			get
			{
				return GetPropertyValue<ALVITIA.Standard.RowIdentifier>((PropertyNameHash)7203778549912493001L);
			}
			set
			{
				SetPropertyValue((PropertyNameHash)7203778549912493001L, value);
			}
		}

		/// <summary>
		/// POS-Tools: POS-Tool
		/// </summary>
		[Column("ticket_issue_postool_id4"), JsonProperty("ticket_issue_postool_id4")]
		public ALVITIA.Standard.RowIdentifier ticket_issue_postool_id4
		{
			get
			{
				return GetPropertyValue<ALVITIA.Standard.RowIdentifier>(unchecked((PropertyNameHash)(-6972177242255118377L)));
			}
			set
			{
				SetPropertyValue(unchecked((PropertyNameHash)(-6972177242255118377L)), value);
			}
		}

		/// <summary>
		/// Abholadresse: Abholfirma
		/// </summary>
		[Column("ticket_issue_preparation_company_id"), JsonProperty("ticket_issue_preparation_company_id")]
		public ALVITIA.Standard.RowIdentifier ticket_issue_preparation_company_id
		{
			get
			{
				return GetPropertyValue<ALVITIA.Standard.RowIdentifier>((PropertyNameHash)5774262633662023897L);
			}
			set
			{
				SetPropertyValue((PropertyNameHash)5774262633662023897L, value);
			}
		}

		/// <summary>
		/// Details: Priorität
		/// </summary>
		[Column("ticket_issue_priority"), JsonProperty("ticket_issue_priority")]
		public string ticket_issue_priority
		{
			get
			{
				return GetPropertyValue<string>((PropertyNameHash)5982905990623570222L) ?? String.Empty;
			}
			set
			{
				SetPropertyValue((PropertyNameHash)5982905990623570222L, value);
			}
		}

		/// <summary>
		/// SAP-Materialnummer: Materialnummer
		/// </summary>
		[Column("ticket_issue_product_id1"), JsonProperty("ticket_issue_product_id1")]
		public ALVITIA.Standard.RowIdentifier ticket_issue_product_id1
		{
			get
			{
				return GetPropertyValue<ALVITIA.Standard.RowIdentifier>((PropertyNameHash)3815749090011378365L);
			}
			set
			{
				SetPropertyValue((PropertyNameHash)3815749090011378365L, value);
			}
		}

		/// <summary>
		/// SAP-Materialnummer: Materialnummer
		/// </summary>
		[Column("ticket_issue_product_id2"), JsonProperty("ticket_issue_product_id2")]
		public ALVITIA.Standard.RowIdentifier ticket_issue_product_id2
		{
			get
			{
				return GetPropertyValue<ALVITIA.Standard.RowIdentifier>((PropertyNameHash)7927005953734960326L);
			}
			set
			{
				SetPropertyValue((PropertyNameHash)7927005953734960326L, value);
			}
		}

		/// <summary>
		/// SAP-Materialnummer: Materialnummer
		/// </summary>
		[Column("ticket_issue_product_id3"), JsonProperty("ticket_issue_product_id3")]
		public ALVITIA.Standard.RowIdentifier ticket_issue_product_id3
		{
			get
			{
				return GetPropertyValue<ALVITIA.Standard.RowIdentifier>(unchecked((PropertyNameHash)(-3820819181289481383L)));
			}
			set
			{
				SetPropertyValue(unchecked((PropertyNameHash)(-3820819181289481383L)), value);
			}
		}

		/// <summary>
		/// SAP-Materialnummer: Materialnummer
		/// </summary>
		[Column("ticket_issue_product_id4"), JsonProperty("ticket_issue_product_id4")]
		public ALVITIA.Standard.RowIdentifier ticket_issue_product_id4
		{
			get
			{
				return GetPropertyValue<ALVITIA.Standard.RowIdentifier>(unchecked((PropertyNameHash)(-493747871660958436L)));
			}
			set
			{
				SetPropertyValue(unchecked((PropertyNameHash)(-493747871660958436L)), value);
			}
		}

		/// <summary>
		/// Information: Lösungsanbieter
		/// </summary>
		[Column("ticket_issue_provider"), JsonProperty("ticket_issue_provider")]
		public string ticket_issue_provider
		{
			get
			{
				return GetPropertyValue<string>((PropertyNameHash)30027259300710924L) ?? String.Empty;
			}
			set
			{
				SetPropertyValue((PropertyNameHash)30027259300710924L, value);
			}
		}

		/// <summary>
		/// Information: Behebung
		/// </summary>
		[Column("ticket_issue_resolution"), JsonProperty("ticket_issue_resolution")]
		public string ticket_issue_resolution
		{
			get
			{
				return GetPropertyValue<string>(unchecked((PropertyNameHash)(-7005679124359281951L))) ?? String.Empty;
			}
			set
			{
				SetPropertyValue(unchecked((PropertyNameHash)(-7005679124359281951L)), value);
			}
		}

		/// <summary>
		/// Rückruf: Rückruf wird gewünscht
		/// </summary>
		[Column("ticket_issue_review_dfd"), JsonProperty("ticket_issue_review_dfd")]
		public string ticket_issue_review_dfd
		{
			get
			{
				return GetPropertyValue<string>((PropertyNameHash)2206529955456942431L) ?? String.Empty;
			}
			set
			{
				SetPropertyValue((PropertyNameHash)2206529955456942431L, value);
			}
		}

		/// <summary>
		/// Standort: Ansprechpartner
		/// </summary>
		[Column("ticket_issue_shop_contact_id"), JsonProperty("ticket_issue_shop_contact_id")]
		public ALVITIA.Standard.RowIdentifier ticket_issue_shop_contact_id
		{
			get
			{
				return GetPropertyValue<ALVITIA.Standard.RowIdentifier>(unchecked((PropertyNameHash)(-6120583493151091026L)));
			}
			set
			{
				SetPropertyValue(unchecked((PropertyNameHash)(-6120583493151091026L)), value);
			}
		}

		/// <summary>
		/// Standort: Mitarbeiter
		/// </summary>
		[Column("ticket_issue_shop_id"), JsonProperty("ticket_issue_shop_id"), Indexed]
		public ALVITIA.Standard.RowIdentifier ticket_issue_shop_id
		{
			get
			{
				// Also exposed as IFormEntity.shop_id and used by GetShop to find the related shop
				// row.
				return GetPropertyValue<ALVITIA.Standard.RowIdentifier>((PropertyNameHash)5467087525446156220L);
			}
			set
			{
				SetPropertyValue((PropertyNameHash)5467087525446156220L, value);
			}
		}

		/// <summary>
		/// Meta-Information, ob an das Electronic Town System Mitarbeiter (Shop) oder an den Electronic Town System Eigentümer (UserShop) übermittel worden ist, wenn true dann wird das Gespräch im Backoffice zur Bearbeitung angeboten
		/// </summary>
		[Column("ticket_issue_source_entity_id"), JsonProperty("ticket_issue_source_entity_id")]
		public ALVITIA.Standard.RowIdentifier ticket_issue_source_entity_id
		{
			get
			{
				// A bare row id. Nothing in this class ties it to ticket_issue_source_table or
				// checks the two against each other.
				return GetPropertyValue<ALVITIA.Standard.RowIdentifier>(unchecked((PropertyNameHash)(-4134614435068840599L)));
			}
			set
			{
				SetPropertyValue(unchecked((PropertyNameHash)(-4134614435068840599L)), value);
			}
		}

		/// <summary>
		/// Meta-Information über den initialen Erstellungsgrund der Ticket-Issue-Zeile: Ist diese Zeile von einem Electronic Town System Mitarbeiter (Shop) oder einem Electronic Town System Eigentümer (UserShop) erstellt worden? Normalerweise aber Electronic Town System Mitarbeiter (Shop)
		/// </summary>
		[Column("ticket_issue_source_table"), JsonProperty("ticket_issue_source_table")]
		public string ticket_issue_source_table
		{
			get
			{
				return GetPropertyValue<string>((PropertyNameHash)4797934110079938500L) ?? String.Empty;
			}
			set
			{
				SetPropertyValue((PropertyNameHash)4797934110079938500L, value);
			}
		}

		/// <summary>
		/// Ziel-Mitarbeiter (Shop)
		/// </summary>
		[Column("ticket_issue_target_shop_id"), JsonProperty("ticket_issue_target_shop_id")]
		public ALVITIA.Standard.RowIdentifier ticket_issue_target_shop_id
		{
			get
			{
				return GetPropertyValue<ALVITIA.Standard.RowIdentifier>(unchecked((PropertyNameHash)(-5779679099080879013L)));
			}
			set
			{
				SetPropertyValue(unchecked((PropertyNameHash)(-5779679099080879013L)), value);
			}
		}

		/// <summary>
		/// Gesprächsfamilie
		/// 
		/// Falls Gespräche miteinander zusammenhängen.
		/// 
		/// Relation zu ticket_issue_group.ticket_issue_group_id
		/// </summary>
		[Column("ticket_issue_ticket_issue_group_id"), JsonProperty("ticket_issue_ticket_issue_group_id"), Indexed]
		public ALVITIA.Standard.RowIdentifier ticket_issue_ticket_issue_group_id
		{
			get
			{
				// A value of 0 means the issue belongs to no group, and GetLinkedIssues then
				// returns an empty array. Any other value links this issue to every other issue
				// that stores the same id.
				return GetPropertyValue<ALVITIA.Standard.RowIdentifier>(unchecked((PropertyNameHash)(-2654582019906682983L)));
			}
			set
			{
				SetPropertyValue(unchecked((PropertyNameHash)(-2654582019906682983L)), value);
			}
		}

		/// <summary>
		/// Gesprächsstatus
		/// </summary>
		[Column("ticket_issue_ticket_status_id"), JsonProperty("ticket_issue_ticket_status_id")]
		public ALVITIA.Standard.RowIdentifier ticket_issue_ticket_status_id
		{
			get
			{
				// The key that most behaviour here starts from. GetTicketStatus,
				// IsActionsEditable, GetStatusTitleAsync, _preloadAsync, OnSaving and
				// IFormEntity.GetStatus all depend on the status row it references.
				return GetPropertyValue<ALVITIA.Standard.RowIdentifier>(unchecked((PropertyNameHash)(-2368900154898589623L)));
			}
			set
			{
				SetPropertyValue(unchecked((PropertyNameHash)(-2368900154898589623L)), value);
			}
		}

		/// <summary>
		/// Timestamp: Für die Bearbeitung akzeptiert
		/// </summary>
		[Column("ticket_issue_time_accepted"), JsonProperty("ticket_issue_time_accepted"), JsonConverter(typeof(ALVITIA.Standard.JsonConverters.UnixTimestampWrittenOutConverter))]
		public velvifen.UnixTimestamp ticket_issue_time_accepted
		{
			get
			{
				// OnSaving overwrites ticket_issue_time_* columns like this one with the current
				// time when the lowercased status type or name, with hyphens turned into
				// underscores, equals the column's suffix.
				return GetPropertyValue<velvifen.UnixTimestamp>((PropertyNameHash)7264863596415203351L);
			}
			set
			{
				SetPropertyValue((PropertyNameHash)7264863596415203351L, value);
			}
		}

		/// <summary>
		/// Timestamp: Genehmigt
		/// </summary>
		[Column("ticket_issue_time_approved"), JsonProperty("ticket_issue_time_approved"), JsonConverter(typeof(ALVITIA.Standard.JsonConverters.UnixTimestampWrittenOutConverter))]
		public velvifen.UnixTimestamp ticket_issue_time_approved
		{
			get
			{
				return GetPropertyValue<velvifen.UnixTimestamp>(unchecked((PropertyNameHash)(-2997077434052240499L)));
			}
			set
			{
				SetPropertyValue(unchecked((PropertyNameHash)(-2997077434052240499L)), value);
			}
		}

		/// <summary>
		/// Timestamp: Zugewiesen
		/// </summary>
		[Column("ticket_issue_time_assigned"), JsonProperty("ticket_issue_time_assigned"), JsonConverter(typeof(ALVITIA.Standard.JsonConverters.UnixTimestampWrittenOutConverter))]
		public velvifen.UnixTimestamp ticket_issue_time_assigned
		{
			get
			{
				return GetPropertyValue<velvifen.UnixTimestamp>((PropertyNameHash)1603570586608813586L);
			}
			set
			{
				SetPropertyValue((PropertyNameHash)1603570586608813586L, value);
			}
		}

		/// <summary>
		/// Timestamp: Geschlossen
		/// </summary>
		[Column("ticket_issue_time_closed"), JsonProperty("ticket_issue_time_closed"), JsonConverter(typeof(ALVITIA.Standard.JsonConverters.UnixTimestampWrittenOutConverter))]
		public velvifen.UnixTimestamp ticket_issue_time_closed
		{
			get
			{
				// For example, a status whose type is 'closed' makes OnSaving build
				// 'ticket_issue_time_closed' and stamp this column.
				return GetPropertyValue<velvifen.UnixTimestamp>(unchecked((PropertyNameHash)(-5514432923007974380L)));
			}
			set
			{
				SetPropertyValue(unchecked((PropertyNameHash)(-5514432923007974380L)), value);
			}
		}

		/// <summary>
		/// Timestamp: Erstellt
		/// </summary>
		[Column("ticket_issue_time_created"), JsonProperty("ticket_issue_time_created"), JsonConverter(typeof(ALVITIA.Standard.JsonConverters.UnixTimestampWrittenOutConverter))]
		public velvifen.UnixTimestamp ticket_issue_time_created
		{
			get
			{
				// Nothing in this class sets the creation time automatically. It changes only
				// through this setter or through OnSaving's name matching.
				return GetPropertyValue<velvifen.UnixTimestamp>((PropertyNameHash)8815965915317645025L);
			}
			set
			{
				SetPropertyValue((PropertyNameHash)8815965915317645025L, value);
			}
		}

		/// <summary>
		/// Timestamp: Abgelehnt
		/// </summary>
		[Column("ticket_issue_time_declined"), JsonProperty("ticket_issue_time_declined"), JsonConverter(typeof(ALVITIA.Standard.JsonConverters.UnixTimestampWrittenOutConverter))]
		public velvifen.UnixTimestamp ticket_issue_time_declined
		{
			get
			{
				return GetPropertyValue<velvifen.UnixTimestamp>((PropertyNameHash)1462878665040519389L);
			}
			set
			{
				SetPropertyValue((PropertyNameHash)1462878665040519389L, value);
			}
		}

		/// <summary>
		/// Timestamp: Geändert
		/// </summary>
		[Column("ticket_issue_time_modified"), JsonProperty("ticket_issue_time_modified"), JsonConverter(typeof(ALVITIA.Standard.JsonConverters.UnixTimestampWrittenOutConverter))]
		public velvifen.UnixTimestamp ticket_issue_time_modified
		{
			get
			{
				return GetPropertyValue<velvifen.UnixTimestamp>((PropertyNameHash)1605708850324311963L);
			}
			set
			{
				SetPropertyValue((PropertyNameHash)1605708850324311963L, value);
			}
		}

		/// <summary>
		/// Timestamp: Geöffnet
		/// </summary>
		[Column("ticket_issue_time_open"), JsonProperty("ticket_issue_time_open"), JsonConverter(typeof(ALVITIA.Standard.JsonConverters.UnixTimestampWrittenOutConverter))]
		public velvifen.UnixTimestamp ticket_issue_time_open
		{
			get
			{
				return GetPropertyValue<velvifen.UnixTimestamp>((PropertyNameHash)8179924551012133542L);
			}
			set
			{
				SetPropertyValue((PropertyNameHash)8179924551012133542L, value);
			}
		}

		/// <summary>
		/// Timestamp: In Arbeit
		/// </summary>
		[Column("ticket_issue_time_progress"), JsonProperty("ticket_issue_time_progress"), JsonConverter(typeof(ALVITIA.Standard.JsonConverters.UnixTimestampWrittenOutConverter))]
		public velvifen.UnixTimestamp ticket_issue_time_progress
		{
			get
			{
				// OnSaving only lands here on an exact suffix match. A status type 'in-progress'
				// builds 'ticket_issue_time_in_progress', which is not this column's name.
				return GetPropertyValue<velvifen.UnixTimestamp>(unchecked((PropertyNameHash)(-1888666956886867220L)));
			}
			set
			{
				SetPropertyValue(unchecked((PropertyNameHash)(-1888666956886867220L)), value);
			}
		}

		/// <summary>
		/// Timestamp: Wiedereröffnet
		/// </summary>
		[Column("ticket_issue_time_reopened"), JsonProperty("ticket_issue_time_reopened"), JsonConverter(typeof(ALVITIA.Standard.JsonConverters.UnixTimestampWrittenOutConverter))]
		public velvifen.UnixTimestamp ticket_issue_time_reopened
		{
			get
			{
				// The same exact-match rule applies: 'Re-Opened' becomes 're_opened', which
				// differs from 'reopened'.
				return GetPropertyValue<velvifen.UnixTimestamp>(unchecked((PropertyNameHash)(-2274153749975946625L)));
			}
			set
			{
				SetPropertyValue(unchecked((PropertyNameHash)(-2274153749975946625L)), value);
			}
		}

		/// <summary>
		/// Timestamp: Gelöst
		/// </summary>
		[Column("ticket_issue_time_resolved"), JsonProperty("ticket_issue_time_resolved"), JsonConverter(typeof(ALVITIA.Standard.JsonConverters.UnixTimestampWrittenOutConverter))]
		public velvifen.UnixTimestamp ticket_issue_time_resolved
		{
			get
			{
				return GetPropertyValue<velvifen.UnixTimestamp>((PropertyNameHash)744151349524432783L);
			}
			set
			{
				SetPropertyValue((PropertyNameHash)744151349524432783L, value);
			}
		}

		/// <summary>
		/// Details: Betreff
		/// </summary>
		[Column("ticket_issue_title"), JsonProperty("ticket_issue_title")]
		public string ticket_issue_title
		{
			get
			{
				// The subject is not used for the header text. Header names come from the id or
				// from the list-type label.
				return GetPropertyValue<string>((PropertyNameHash)793598750575372516L) ?? String.Empty;
			}
			set
			{
				SetPropertyValue((PropertyNameHash)793598750575372516L, value);
			}
		}

		/// <summary>
		/// Information: Tools: Typ Flash Digital Drive Screen
		/// </summary>
		[Column("ticket_issue_type_postool_id1"), JsonProperty("ticket_issue_type_postool_id1")]
		public ALVITIA.Standard.RowIdentifier ticket_issue_type_postool_id1
		{
			get
			{
				return GetPropertyValue<ALVITIA.Standard.RowIdentifier>(unchecked((PropertyNameHash)(-8206398108508705848L)));
			}
			set
			{
				SetPropertyValue(unchecked((PropertyNameHash)(-8206398108508705848L)), value);
			}
		}

		/// <summary>
		/// Information: Tools: Typ Flash Elektrowerkzeug
		/// </summary>
		[Column("ticket_issue_type_postool_id2"), JsonProperty("ticket_issue_type_postool_id2")]
		public ALVITIA.Standard.RowIdentifier ticket_issue_type_postool_id2
		{
			get
			{
				return GetPropertyValue<ALVITIA.Standard.RowIdentifier>(unchecked((PropertyNameHash)(-2655899785002772423L)));
			}
			set
			{
				SetPropertyValue(unchecked((PropertyNameHash)(-2655899785002772423L)), value);
			}
		}

		/// <summary>
		/// Information: Tools: Ausstattung
		/// </summary>
		[Column("ticket_issue_type_postool_id3"), JsonProperty("ticket_issue_type_postool_id3")]
		public ALVITIA.Standard.RowIdentifier ticket_issue_type_postool_id3
		{
			get
			{
				return GetPropertyValue<ALVITIA.Standard.RowIdentifier>((PropertyNameHash)7927220182985566409L);
			}
			set
			{
				SetPropertyValue((PropertyNameHash)7927220182985566409L, value);
			}
		}

		/// <summary>
		/// Information: Tools: Typ Flash Software Upgrade Service
		/// </summary>
		[Column("ticket_issue_type_postool_id4"), JsonProperty("ticket_issue_type_postool_id4")]
		public ALVITIA.Standard.RowIdentifier ticket_issue_type_postool_id4
		{
			get
			{
				return GetPropertyValue<ALVITIA.Standard.RowIdentifier>(unchecked((PropertyNameHash)(-5552935582495234754L)));
			}
			set
			{
				SetPropertyValue(unchecked((PropertyNameHash)(-5552935582495234754L)), value);
			}
		}

		/// <summary>
		/// Informationen: Typ Lösung
		/// </summary>
		[Column("ticket_issue_type_product_id1"), JsonProperty("ticket_issue_type_product_id1")]
		public ALVITIA.Standard.RowIdentifier ticket_issue_type_product_id1
		{
			get
			{
				return GetPropertyValue<ALVITIA.Standard.RowIdentifier>(unchecked((PropertyNameHash)(-7393607424245026850L)));
			}
			set
			{
				SetPropertyValue(unchecked((PropertyNameHash)(-7393607424245026850L)), value);
			}
		}

		/// <summary>
		/// Informationen: Typ Lösung
		/// </summary>
		[Column("ticket_issue_type_product_id2"), JsonProperty("ticket_issue_type_product_id2")]
		public ALVITIA.Standard.RowIdentifier ticket_issue_type_product_id2
		{
			get
			{
				return GetPropertyValue<ALVITIA.Standard.RowIdentifier>((PropertyNameHash)1266985751437244111L);
			}
			set
			{
				SetPropertyValue((PropertyNameHash)1266985751437244111L, value);
			}
		}

		/// <summary>
		/// Informationen: Typ Lösung
		/// </summary>
		[Column("ticket_issue_type_product_id3"), JsonProperty("ticket_issue_type_product_id3")]
		public ALVITIA.Standard.RowIdentifier ticket_issue_type_product_id3
		{
			get
			{
				return GetPropertyValue<ALVITIA.Standard.RowIdentifier>((PropertyNameHash)331306901557853588L);
			}
			set
			{
				SetPropertyValue((PropertyNameHash)331306901557853588L, value);
			}
		}

		/// <summary>
		/// Informationen: Typ Lösung
		/// </summary>
		[Column("ticket_issue_type_product_id4"), JsonProperty("ticket_issue_type_product_id4")]
		public ALVITIA.Standard.RowIdentifier ticket_issue_type_product_id4
		{
			get
			{
				return GetPropertyValue<ALVITIA.Standard.RowIdentifier>(unchecked((PropertyNameHash)(-1578635064419490567L)));
			}
			set
			{
				SetPropertyValue(unchecked((PropertyNameHash)(-1578635064419490567L)), value);
			}
		}

		/// <summary>
		/// Kosten: Genehmigungsbenutzer vor Ausführung
		/// </summary>
		[Column("ticket_issue_user_id_approval1"), JsonProperty("ticket_issue_user_id_approval1")]
		public ALVITIA.Standard.RowIdentifier ticket_issue_user_id_approval1
		{
			get
			{
				// The three approval user columns hold row ids only; none of them is resolved or
				// checked here.
				return GetPropertyValue<ALVITIA.Standard.RowIdentifier>(unchecked((PropertyNameHash)(-2973746354168532392L)));
			}
			set
			{
				SetPropertyValue(unchecked((PropertyNameHash)(-2973746354168532392L)), value);
			}
		}

		/// <summary>
		/// Kosten: Genehmigungsbenutzer nach Ausführung
		/// </summary>
		[Column("ticket_issue_user_id_approval2"), JsonProperty("ticket_issue_user_id_approval2")]
		public ALVITIA.Standard.RowIdentifier ticket_issue_user_id_approval2
		{
			get
			{
				return GetPropertyValue<ALVITIA.Standard.RowIdentifier>((PropertyNameHash)2255546929338590231L);
			}
			set
			{
				SetPropertyValue((PropertyNameHash)2255546929338590231L, value);
			}
		}

		/// <summary>
		/// Kosten: Genehmigungsbenutzer bei allen Positionen
		/// </summary>
		[Column("ticket_issue_user_id_approval3"), JsonProperty("ticket_issue_user_id_approval3")]
		public ALVITIA.Standard.RowIdentifier ticket_issue_user_id_approval3
		{
			get
			{
				return GetPropertyValue<ALVITIA.Standard.RowIdentifier>(unchecked((PropertyNameHash)(-902330926172855325L)));
			}
			set
			{
				SetPropertyValue(unchecked((PropertyNameHash)(-902330926172855325L)), value);
			}
		}

		/// <summary>
		/// Zuweisung: Benutzer (Im Titel neu hinzufügen, sobald der Benutzer genügend Rechte hierfür hat)
		/// </summary>
		[Column("ticket_issue_user_id_assignee"), JsonProperty("ticket_issue_user_id_assignee"), Indexed]
		public ALVITIA.Standard.RowIdentifier ticket_issue_user_id_assignee
		{
			get
			{
				// Indexed assignee id. Assigning a user here does not touch
				// ticket_issue_time_assigned; only OnSaving's status-name matching stamps that
				// column.
				return GetPropertyValue<ALVITIA.Standard.RowIdentifier>(unchecked((PropertyNameHash)(-3732506001201511306L)));
			}
			set
			{
				SetPropertyValue(unchecked((PropertyNameHash)(-3732506001201511306L)), value);
			}
		}

		/// <summary>
		/// Details: Initialisiert oder registriert
		/// </summary>
		[Column("ticket_issue_user_id_creator"), JsonProperty("ticket_issue_user_id_creator"), Indexed]
		public ALVITIA.Standard.RowIdentifier ticket_issue_user_id_creator
		{
			get
			{
				// Creator and modifier are both indexed and are only written through their setters
				// in this class.
				return GetPropertyValue<ALVITIA.Standard.RowIdentifier>((PropertyNameHash)4402008698593432470L);
			}
			set
			{
				SetPropertyValue((PropertyNameHash)4402008698593432470L, value);
			}
		}

		/// <summary>
		/// Details: Bearbeiter
		/// </summary>
		[Column("ticket_issue_user_id_modifier"), JsonProperty("ticket_issue_user_id_modifier"), Indexed]
		public ALVITIA.Standard.RowIdentifier ticket_issue_user_id_modifier
		{
			get
			{
				return GetPropertyValue<ALVITIA.Standard.RowIdentifier>((PropertyNameHash)5922443435215572592L);
			}
			set
			{
				SetPropertyValue((PropertyNameHash)5922443435215572592L, value);
			}
		}

		#endregion Automatic code


		/// <summary>
		/// The long and short display names both use the synchronous uncustomized header. The
		/// status-driven label that GetHeaderNameAsync may return is not used for display names.
		/// </summary>
		protected override string _getDisplayNameLong()
		{
			return GetHeaderNameUncustomized();
		}

		protected override string _getDisplayNameShort()
		{
			return GetHeaderNameUncustomized();
		}

		/// <summary>
		/// Derives the header badge from this issue's action rows. The rules run in a fixed order
		/// and the first match wins: all DONE actions NOT OK, then all DRIVE actions NOT OK, then
		/// all DONE actions OK, then any non-empty status (IN_PROGRESS), otherwise NEW. Example:
		/// DONE statuses OK and NOT OK plus one DRIVE with OK is not unanimous for either type, so
		/// the non-empty statuses make the result IN_PROGRESS.
		/// </summary>
		public TicketHeaderStatus GetHeaderStatus()
		{
			// Gets every action whose ticket_action_ticket_issue_id equals this id; both sides are
			// cast to long before the comparison.
			var actions = this.Wrapper.Get<TicketActionService>().GetBy(a => ((long)a.ticket_action_ticket_issue_id) == (long)this.id);

			// Actions of type "DONE":
			var actionsDone = actions.Where(a => a.ticket_action_type == "DONE").ToArray();

			// Actions of type "DRIVE":
			var actionsDrive = actions.Where(a => a.ticket_action_type == "DRIVE").ToArray();

			// When all actions of "DONE" are "NOT OK", the TicketIssue is also "NOT OK".
			if (actionsDone.Length > 0)
			{
				// The Length check matters because All returns true on an empty sequence. Without
				// it, an issue with no DONE actions would be reported as NOT_OK.
				if (actionsDone.All(a => a.ticket_action_status == "NOT OK"))
				{
					return TicketHeaderStatus.NOT_OK;
				}
			}

			// When all actions of "DRIVE" are "NOT OK", the TicketIssue is also "NOT OK".
			if (actionsDrive.Length > 0)
			{
				// Because this rule comes before the DONE-is-OK rule, an issue whose DONE actions
				// are all OK but whose DRIVE actions are all NOT OK is still NOT_OK.
				if (actionsDrive.All(a => a.ticket_action_status == "NOT OK"))
				{
					return TicketHeaderStatus.NOT_OK;
				}
			}

			// When all actions of "DONE" are "OK", the TicketIssue is also "OK".
			if (actionsDone.Length > 0)
			{
				// Reached only when neither NOT_OK rule fired. Status strings are compared
				// exactly, so 'ok' or 'Ok' would not count as OK.
				if (actionsDone.All(a => a.ticket_action_status == "OK"))
				{
					return TicketHeaderStatus.OK;
				}
			}

			// Any action with a non-empty status, of any type, marks the issue IN_PROGRESS.
			// Actions that all have null or empty statuses fall through to NEW.
			if (actions.Count > 0)
			{
				if (actions.Any(va => !String.IsNullOrEmpty(va.ticket_action_status)))
				{
					return TicketHeaderStatus.IN_PROGRESS;
				}
			}

			// Also the result when the issue has no actions at all.
			return TicketHeaderStatus.NEW;
		}

		/// <summary>
		/// Resolves the status title in three tiers. First comes the status's title rule
		/// expression, if it yields non-empty text; then the plain ticket_status_title; then the
		/// translated '#unknown'. Both earlier tiers require the status to have a list type issue,
		/// so without one the method returns '#unknown' even when the status has a title.
		/// </summary>
		public async System.Threading.Tasks.Task<string> GetStatusTitleAsync(IWindowContext window_context)
		{
			var status = this.GetTicketStatus();
			if (status != null)
			{
				// The list type issue is passed to the rule below, and its presence decides
				// whether either title source is tried at all.
				var ticket_list_type_issue = status.GetTicketListTypeIssue();
				if (ticket_list_type_issue != null)
				{
					{
						// Translate the status title through a Backpack expression they can optionally use:
						var rule_code = status.ticket_status_title_ticket_rule_code;
						// A null or empty rule code skips expression evaluation and goes straight
						// to the plain title.
						if (!String.IsNullOrEmpty(rule_code))
						{
							// The rule context comes from this issue's own NewRuleContext. The
							// ExpressionSource records the table, column and row the code was read
							// from.
							var context = ((IFormEntity)this).NewRuleContext(new ExpressionSource
							{
								WindowContext = window_context,
								CodeTableName = status.Table?.TableName,
								CodeColumnName = "ticket_status_title_ticket_rule_code",
								CodeEntityId = status.id
							});

							// Rule code sees the issue, the status and the list type under the
							// local names issue, status and type_issue, and refers to them by
							// these names.
							context.SetVariable("issue", this, VariableScope.Local);
							context.SetVariable("status", status, VariableScope.Local);
							context.SetVariable("type_issue", ticket_list_type_issue, VariableScope.Local);

							// The evaluated result is converted to a string. An empty or null
							// result falls through to the plain status title instead of being
							// returned.
							var title = ExpressionHelper.ToString(await ExpressionInterpreter.EvaluateCodeAsync(context, rule_code));
							if (!String.IsNullOrEmpty(title))
							{
								return title;
							}
						}
					}

					{
						var title = status.ticket_status_title;
						if (!String.IsNullOrEmpty(title))
						{
							return title;
						}
					}
				}
			}
			// Passed through Translate like the other '#' keys in this class.
			return "#unknown".Translate();
		}

		/// <summary>
		/// Prefers the label from the status's list type issue. Only a null label falls back to the
		/// uncustomized header, so an empty string from GetTextIssueLabelAsync is returned as is.
		/// </summary>
		public async System.Threading.Tasks.Task<string> GetHeaderNameAsync()
		{
			// The null-conditional chain yields null both when there is no status and when the
			// status has no list type.
			var ticket_list_type_issue = this.GetTicketStatus()?.GetTicketListTypeIssue();
			if (ticket_list_type_issue != null)
			{
				var text = await ticket_list_type_issue.GetTextIssueLabelAsync(this);
				if (text != null)
				{
					return text;
				}
			}
			return this.GetHeaderNameUncustomized();
		}

		public string GetHeaderNameUncustomized()
		{
			// Ids at or above OFFSET_QUEUE_ID_TRANSLATE get the generic new-issue label instead of
			// their number. Below it, the translated label is followed by a space and the id: id
			// 42 gives the '#ticket_issue' translation plus ' 42'.
			if (id >= OFFSET_QUEUE_ID_TRANSLATE)
			{
				return "#new ticket_issue".Translate();
			}
			return "#ticket_issue".Translate() + $" {id}";
		}

		/// <summary>
		/// Attaches display data to a list item. The base preload runs first, then the header
		/// status and a pending header-name task are added. When a status, a list type and a form
		/// all exist, the rendered list-cell attributes are added as well.
		/// </summary>
		protected override async System.Threading.Tasks.Task _preloadAsync(Item item)
		{
			await base._preloadAsync(item);

			// GetHeaderStatus runs synchronously here, which queries this issue's actions once for
			// every preloaded item.
			item.SetParam<TicketHeaderStatus>(this.GetHeaderStatus());
			// The header-name task is started but not awaited. The item stores the running task
			// under the name GetHeaderNameAsync, and whoever reads that parameter awaits it.
			item.SetParam<System.Threading.Tasks.Task<string>>("GetHeaderNameAsync", this.GetHeaderNameAsync());
			{
				var status = this.GetTicketStatus();
				if (status != null)
				{
					var list_type = status.GetTicketListTypeIssue();
					if (list_type != null)
					{
						var form = status.GetTicketForm();
						if (form != null)
						{
							var form_datas = form.GetFormDatasInListCell();
							// Renders the form's list-cell fields for this issue with a
							// TicketItemLayoutFormRuleExecutor bound to the same wrapper and
							// issue. The result is a list of attribute name and value pairs.
							var attributes = await this.RenderInListCellAsync(form_datas, new TicketItemLayoutFormRuleExecutor(_wrapper, this));

							item.SetParam<System.Collections.Generic.IReadOnlyList<(string attribute_name, string attribute_value)>>(attributes);
						}
					}
				}
			}
		}

		public ImmutableArray<TicketIssueModel> GetLinkedIssues()
		{
			// Group id 0 short-circuits, so ungrouped issues never query the issue service.
			if (this.ticket_issue_ticket_issue_group_id == 0uL)
			{
				return ImmutableArray<TicketIssueModel>.Empty;
			}

			// Finds every issue with the same group id, drops this one by id, and materializes the
			// result into an immutable array.
			return this._wrapper.Get<TicketIssueService>().GetBy(li => (li.ticket_issue_ticket_issue_group_id == this.ticket_issue_ticket_issue_group_id) && (li.id != this.id)).ToImmutableArray();
		}

		ImmutableArray<IFormEntity> IFormEntity.GetLinkedFormEntities()
		{
			// Form-layer view of GetLinkedIssues. Every element already implements IFormEntity, so
			// OfType removes none.
			return this.GetLinkedIssues().OfType<IFormEntity>().ToImmutableArray();
		}

		/// <summary>
		/// Records fields edited since the last save. Form fields are keyed by their field id as
		/// text and store the field object; special fields are keyed by their raw name and store
		/// that name. SetItem replaces an existing key, so repeated edits of one field keep a
		/// single entry.
		/// </summary>
		private ImmutableDictionary<string, object> _changed_fields = ImmutableDictionary<string, object>.Empty;

		public int GetChangedFieldCount()
		{
			// Counts distinct keys, not edits: changing the same field three times still counts 1.
			return _changed_fields.Count;
		}
		public ImmutableDictionary<string, object> GetChangedFields()
		{
			return _changed_fields;
		}
		public void MarkFieldChanged(IField field)
		{
			// A null field is ignored. The explicit IFormEntity.MarkFieldChanged below behaves the
			// same way.
			if (field == null)
				return;

			_changed_fields = _changed_fields.SetItem(field.field_id.ToString() ?? String.Empty, field);
		}
		public void MarkFieldChanged(string name)
		{
			// Special names share the dictionary with form field ids, so a name equal to a field
			// id's text replaces that field's entry.
			_changed_fields = _changed_fields.SetItem(name, name);
		}

		public bool IsActionsEditable()
		{
			var status = this.GetTicketStatus();
			if (status == null) { return false; }

			// Only an exact 1 in ticket_status_is_actions_editable allows editing, and an issue
			// with no status is never editable.
			return status.ticket_status_is_actions_editable == 1;
		}

		public void ClearCache()
		{
			// Drops the virtual-field cache so the next access reloads the TicketIssueData rows.
			// Any values set through SetVirtualField and not yet saved are lost from this object.
			_issue_datas = null;
		}

		// Anti-Corruption-Layer to FormOverhaul
		private IList<TicketIssueDataModel> _ensureCache()
		{
			if (_issue_datas == null)
			{
				// Loads all data rows for this id once and keeps that List instance. Additions in
				// SetVirtualField and saves in OnSavedAsync therefore work on the same entries.
				_issue_datas = this._wrapper.Get<TicketIssueDataService>().GetBy(tid => (tid.ticket_issue_data_ticket_issue_id == this.id)).ToList();
			}
			return _issue_datas;
		}

		/// <summary>
		/// Null means the rows are not loaded yet; an empty list means they were loaded and none
		/// exist.
		/// </summary>
		private List<TicketIssueDataModel> _issue_datas = null;

		/// <summary>
		/// Clears the changed-field record, then writes the current time into columns whose names
		/// are built from the status. Hyphens become underscores and the text is lowercased, so a
		/// status named 'Re-Opened' builds 'ticket_issue_time_re_opened' and
		/// 'ticket_issue_date_re_opened'. With no status, only the clearing happens.
		/// </summary>
		public override void OnSaving()
		{
			// Cleared before the status check, so the record is emptied even when the issue has no
			// status.
			_changed_fields = _changed_fields.Clear();

			var status = this.GetTicketStatus();
			if (status == null) { return; }

			// The type and the name each produce a time_ and a date_ name, four writes in all,
			// each taking UnixTimestamp.Now when it runs.
			SetPropertyValue<velvifen.UnixTimestamp>("ticket_issue_time_" + status.ticket_status_type.Replace("-", "_").ToLower(), velvifen.UnixTimestamp.Now);
			SetPropertyValue<velvifen.UnixTimestamp>("ticket_issue_time_" + status.ticket_status_name.Replace("-", "_").ToLower(), velvifen.UnixTimestamp.Now);
			SetPropertyValue<velvifen.UnixTimestamp>("ticket_issue_date_" + status.ticket_status_type.Replace("-", "_").ToLower(), velvifen.UnixTimestamp.Now);
			SetPropertyValue<velvifen.UnixTimestamp>("ticket_issue_date_" + status.ticket_status_name.Replace("-", "_").ToLower(), velvifen.UnixTimestamp.Now);
		}

		/// <summary>
		/// After the base save handling, writes each cached data row that is dirty or does not
		/// point at this issue's id.
		/// </summary>
		public override async System.Threading.Tasks.Task OnSavedAsync()
		{
			await base.OnSavedAsync();

			// Loads the cache if it was never touched, so even a save without virtual-field
			// activity queries the data rows.
			IList<TicketIssueDataModel> issue_datas = _ensureCache();
			foreach (var issue_data in issue_datas)
			{
				// Rows created in SetVirtualField get no issue id there, so this check picks them
				// up and stamps this.id on them before saving.
				if (issue_data.IsDirty || issue_data.ticket_issue_data_ticket_issue_id != this.id)
				{
					issue_data.ticket_issue_data_ticket_issue_id = this.id;
					await issue_data.SaveAsync();
					// The changed-field record is emptied after each row write, and left unchanged
					// when no row needed saving.
					_changed_fields = _changed_fields.Clear();
				}
			}
		}

		/// <summary>
		/// The form layer reads the shop and status ids through these explicit members rather than
		/// through the column names.
		/// </summary>
		ALVITIA.Standard.RowIdentifier IFormEntity.shop_id => ticket_issue_shop_id;
		ALVITIA.Standard.RowIdentifier IFormEntity.status_id => ticket_issue_ticket_status_id;

		void IFormEntity.EnsureCache()
		{
			_ensureCache();
		}
		IField IFormEntity.SearchField(string field_name)
		{
			// A null or empty name returns null without querying the field service.
			if (String.IsNullOrEmpty(field_name))
				return null;

			// Every occurrence of 'ticket_issue_' is removed, so 'ticket_issue_budget' becomes
			// 'budget', and a name without the prefix passes through unchanged.
			field_name = field_name.Replace("ticket_issue_", "");

			// Looks up the field definition by its stripped name in the field service's cached
			// data.
			return this._wrapper.Get<TicketFieldService>().CachedData.GetRow(f => f.ticket_field_name == field_name);
		}
		ALVITIA.DatabaseSchema.Column IFormEntity.GetColumn(IField field)
		{
			// Tries the field name as a property name first, then with 'ticket_issue_' in front.
			// Field 'budget' misses 'budget' and matches 'ticket_issue_budget'; if neither
			// matches, null is returned.
			var column = this.Table.Columns.Values.FirstOrDefault(m => m.PropertyName == field.field_name);
			if (column == null)
			{
				var alternative_name = "ticket_issue_" + field.field_name;
				column = this.Table.Columns.Values.FirstOrDefault(m => m.PropertyName == alternative_name);
			}
			return column;
		}
		/// <summary>
		/// Returns false only for a null field. A field with no data row still returns true with an
		/// empty value, so callers cannot tell an unset field from an empty one.
		/// </summary>
		bool IFormEntity.GetVirtualField(IField field, out string value)
		{
			if (field == null)
			{
				value = String.Empty;
				return false;
			}

			// Matches on field id within the cached rows; if several rows share an id, the first
			// one wins.
			var issue_data = this._ensureCache().FirstOrDefault(tid => tid.ticket_issue_data_ticket_field_id == field.field_id);
			if (issue_data != null)
			{
				value = issue_data.ticket_issue_data_value ?? String.Empty;
				return true;
			}
			{
				value = String.Empty;
				return true;
			}
		}
		/// <summary>
		/// Updates the cached row for this field, or creates one on this issue's server and adds it
		/// to the cache. Nothing is persisted until OnSavedAsync, and a null value is stored as an
		/// empty string.
		/// </summary>
		void IFormEntity.SetVirtualField(IField field, string value)
		{
			IList<TicketIssueDataModel> issue_datas = _ensureCache();
			var issue_data = issue_datas.FirstOrDefault(tid => tid.ticket_issue_data_ticket_field_id == field.field_id);
			if (issue_data == null)
			{
				issue_data = new TicketIssueDataModel(ALVITIA.DatabaseSchema.TableInstance.Create(this._wrapper, this.server_id))
				{
					ticket_issue_data_ticket_field_id = field.field_id
				};
				// Added to the very list the cache holds, so later GetVirtualField calls and
				// OnSavedAsync see the new row.
				issue_datas.Add(issue_data);
			}
			issue_data.ticket_issue_data_value = value ?? String.Empty;
			((IFormEntity)this).MarkFieldChanged(field);
		}

		void IFormEntity.MarkFieldChanged(IField field)
		{
			if (field == null)
				return;

			// Same keying as the public overload: the field id's text as key and the field object
			// as value.
			_changed_fields = _changed_fields.SetItem(field.field_id.ToString() ?? String.Empty, field);
		}
		void IFormEntity.MarkSpecialFieldChanged(string name)
		{
			_changed_fields = _changed_fields.SetItem(name, name);
		}

		void IFormEntity.TriggerSave()
		{
		}

		ImmutableArray<IFormFileModel> IFormEntity.GetFilesOfField(IField field)
		{
			// Lists this issue's file rows on this server, then narrows them to the given field.
			var tf_service = this.Wrapper.Get<TicketFileService>();
			return tf_service.GetBy(tf => (tf.ticket_file_ticket_issue_id == this.id) && (tf.server_id == this.server_id))
				.Where(tf => tf.ticket_file_ticket_field_id == field.field_id)
				.Select<TicketFileModel, IFormFileModel>(tf => tf).ToImmutableArray();
		}

		ImmutableArray<IFormCommentModel> IFormEntity.GetCommentsOfField(IField field)
		{
			// Same two-step filter for comments: issue and server first, then field.
			var tc_service = this.Wrapper.Get<TicketCommentService>();
			return tc_service.GetBy(tf => (tf.ticket_comment_ticket_issue_id == this.id) && (tf.server_id == this.server_id))
				.Where(tf => tf.ticket_comment_ticket_field_id == field.field_id)
				.Select<TicketCommentModel, IFormCommentModel>(tf => tf).ToImmutableArray();
		}

		IFormFileModel IFormEntity.CreateFileOfField(IField field, IFileModel file)
		{
			// Builds a file row tied to this issue, the field, the current user's id on this
			// server and the file's guid. The row is only constructed here, not saved.
			return new TicketFileModel(ALVITIA.DatabaseSchema.TableInstance.Create(this._wrapper, this.server_id))
			{
				ticket_file_ticket_issue_id = this.id,
				ticket_file_ticket_field_id = field.field_id,
				ticket_file_user_id = this._wrapper.AuthenticationDetails.CurrentUser.user_ids[() => this.server_id],
				ticket_file_time_created = velvifen.UnixTimestamp.Now,

				ticket_file_file_guid = file.guid,
			};
		}
		IFormCommentModel IFormEntity.CreateCommentOfField(IField field, string text)
		{
			// Builds a comment row bound the same way as CreateFileOfField, carrying the given
			// text; it is not saved here.
			return new TicketCommentModel(ALVITIA.DatabaseSchema.TableInstance.Create(this._wrapper, this.server_id))
			{
				ticket_comment_ticket_issue_id = this.id,
				ticket_comment_ticket_field_id = field.field_id,
				ticket_comment_user_id = this._wrapper.AuthenticationDetails.CurrentUser.user_ids[() => this.server_id],
				ticket_comment_time_created = velvifen.UnixTimestamp.Now,

				ticket_comment_text = text
			};
		}

		void IFormEntity.OnFileSetValuesOfField(FileModel f, IField field)
		{
			const string FILE_GROUP = "TICKET";
			const string FILE_PARAM_1 = "PHOTO";
			// Tags the file as a ticket photo: base and group 'TICKET', param 1 'PHOTO', param 2
			// the field name and param 3 this issue's id.
			f.file_base = FILE_GROUP;
			f.file_group = FILE_GROUP;
			f.file_param_1 = FILE_PARAM_1;
			f.file_param_2 = field.field_name;
			f.file_param_3 = (long?)this.id;
		}

		IExpressionContext IFormEntity.NewRuleContext(ExpressionSource caller)
		{
			// The as cast gives a null WindowContext instead of an exception when the caller's
			// context is not an IWindowContext.
			return new TicketRuleContext(this._wrapper, caller.WindowContext as IWindowContext, this.server_id, caller, this);
		}

		System.Collections.Generic.IReadOnlyDictionary<string, object> IFormEntity.GetShopAssetReferenceData()
		{
			// The reference data holds only this issue's id, under the key ticket_issue_id.
			return new Dictionary<string, object>
			{
				["ticket_issue_id"] = this.id
			}.ToImmutableDictionary();
		}

		IFormEntityStatus IFormEntity.GetStatus()
		{
			// Reads from the status service's cached data by server and status id, instead of
			// going through GetRelated as GetTicketStatus does.
			return this._wrapper.Get<TicketStatusService>().CachedData.GetById(this.server_id, ticket_issue_ticket_status_id);
		}

		ImmutableArray<string> ALVITIA.DatabaseSchema.IIndexedObject.PropertyPrefixes => _property_prefixes;

		bool ALVITIA.DatabaseSchema.IIndexedObject.TryGetPropertyValue(int property_name_length, string property_name, [System.Diagnostics.CodeAnalysis.MaybeNullWhen(false)] out object out_value)
		{
			// Named reads go through SearchField, so a prefixed and an unprefixed name resolve to
			// the same form field. The value is returned as a string from
			// FormEntityExtensions.TryGetString.
			var field = ((IFormEntity)this).SearchField(property_name);
			if (field != null)
			{
				if (FormEntityExtensions.TryGetString(this, field, out var value))
				{
					out_value = value;
					return true;
				} else
				{
					out_value = null;
					return false;
				}
			} else
			{
				// An unknown name is logged as a warning and reported as not found rather than
				// thrown.
				Log.Warning("Field (" + property_name + ") could not be found.");

				out_value = null;
				return false;
			}
		}
		bool ALVITIA.DatabaseSchema.IIndexedObject.SetPropertyValue(int property_name_length, string property_name, object value)
		{
			// Resolves the name with the same SearchField lookup as reads, so reads and writes
			// agree on which field a name means.
			var field = ((IFormEntity)this).SearchField(property_name);
			if (field != null)
			{
				// Converts the value with ToString, with null becoming an empty string, and stores
				// it through FormEntityExtensions.SetString. True is returned once a field is
				// found, without reporting whether the write itself succeeded.
				FormEntityExtensions.SetString(this, field, value?.ToString() ?? "");
				return true;
			} else
			{
				Log.Warning("Field (" + property_name + ") could not be found.");

				return false;
			}
		}
	}
}
