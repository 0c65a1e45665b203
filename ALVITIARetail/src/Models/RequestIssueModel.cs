/*
 * Holds one request issue row. Each column property reads and writes through GetPropertyValue and
 * SetPropertyValue, while form, rule and indexed-name access run through the explicit interface
 * members. Extra form fields live as separate data rows. They are loaded once into a list cache,
 * edited there by SetVirtualField, and saved by OnSavedAsync after the issue itself has saved.
 * Field edits are recorded in an immutable change map, which OnSaving and each data-row save
 * clear. Status, titles and progress are worked out at read time from the status row, its type
 * issue, title rules and the issue's request actions, and _preloadAsync stores them on a list
 * item.
 */
using ALVITIA.DatabaseSchema;
using ALVITIA.Forms;
using ALVITIA.Logging;
using ALVITIA.Expressions;
using ALVITIA.Retail;
using ALVITIA.Standard;
using ALVITIA.Standard.Attributes;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks; 

namespace ALVITIA.Models
{
	/// <summary>
	/// Maps to the "request_issue" table. The class implements IFormEntity, so forms can read and
	/// write its fields, and IIndexedObject, so names that begin with "request_issue" can be read
	/// and written by name. It is sealed, so the explicit interface members here are the final
	/// behaviour.
	/// </summary>
	[Table("request_issue")]
	public sealed class RequestIssueModel : 
		Model<RequestIssueTable>, IFormEntity, IIndexedObject
	{
		/// <summary>
		/// Cache of this issue's extra field rows. It is null until it is first needed.
		/// </summary>
		private List<RequestIssueDataModel>? _issue_datas;

		/// <summary>
		/// Changes are held in an immutable map, so readers of GetChangedFields keep a stable
		/// snapshot even after later edits.
		/// </summary>
		private ImmutableDictionary<string, object> _changed_fields =
			ImmutableDictionary<string, object>.Empty;

		/// <summary>
		/// Hands the given parameters straight to the base model. How the row is set up depends
		/// entirely on the mode and keys inside them.
		/// </summary>
		public RequestIssueModel(ALVITIA.DatabaseSchema.ModelParameters parameters) : base(parameters)
		{
		}

		/// <summary>
		/// Private, so only code inside this class or reflection can call it. It passes
		/// ModelCreationMode.Default with no server id or row id.
		/// </summary>
		private RequestIssueModel() : base(new ModelParameters() { Mode = ModelCreationMode.Default })
		{
		}

		/// <summary>
		/// Used by Json deserialization so that the server id and the row id are known before the
		/// rest of the data is read in.
		/// </summary>
		[JsonConstructor]
		private RequestIssueModel([JsonProperty] ServerIdentifier server_id, [JsonProperty] RowIdentifier id) :
			base(new ModelParameters()
			{
				Mode = ModelCreationMode.KnownPrimaryKeysBeforeRetrieve,
				server_id = server_id,
				id = id
			})
		{
		}

		/// <summary>
		/// Follows the relation through request_issue_request_status_id and takes the first related
		/// status. The result is null when the relation returns null or an empty sequence. Many
		/// members below depend on it, including the status title, header name, preloading, actions
		/// editing and the OnSaving timestamps.
		/// </summary>
		public RequestStatusModel? GetRequestStatus()
		{
			return
				this.GetRelated<RequestStatusModel>(request_issue_request_status_id)
				?.FirstOrDefault();
		}

		/// <summary>
		/// Same lookup as GetRequestStatus, but it follows request_issue_shop_id and returns the
		/// first related shop, or null.
		/// </summary>
		public ShopModel? GetShop()
		{
			return
				this.GetRelated<ShopModel>(request_issue_shop_id)
				?.FirstOrDefault();
		}

		/// <summary>
		/// Same pattern as GetShop, through request_issue_division_id, taking the first related
		/// division.
		/// </summary>
		public ListDivisionModel GetListDivision()
		{
			return
					this.GetRelated<ListDivisionModel>(request_issue_division_id)
					?.FirstOrDefault();
		}

		/// <summary>
		/// Each column property below wraps one PropertyNames entry, and its Column name and Json
		/// key are the same text as the property name. Flag and count columns such as this one are
		/// uint values that go through UnsignedIntConverter in Json.
		/// </summary>
		[Column("_is_not_yet_explicitly_saved"), JsonProperty("_is_not_yet_explicitly_saved"), JsonConverter(typeof(ALVITIA.Standard.JsonConverters.UnsignedIntConverter))]
		public uint _is_not_yet_explicitly_saved
		{
			get => GetPropertyValue<uint>(PropertyNames._is_not_yet_explicitly_saved);
			set => SetPropertyValue<uint>(PropertyNames._is_not_yet_explicitly_saved, value);
		}

		/// <summary>
		/// Flags (1 = set): the issue came from a download, and it waits to be synced. The
		/// request list then takes its status title through the wrapper.
		/// </summary>
		[Column("request_issue_was_downloaded"), JsonProperty("request_issue_was_downloaded"), JsonConverter(typeof(ALVITIA.Standard.JsonConverters.UnsignedIntConverter))]
		public uint request_issue_was_downloaded
		{
			get => GetPropertyValue<uint>(PropertyNames.request_issue_was_downloaded);
			set => SetPropertyValue<uint>(PropertyNames.request_issue_was_downloaded, value);
		}

		/// <summary>
		/// IsDirty-style checks elsewhere are not involved here; this flag is only stored and read
		/// through the property store, like the other uint flags.
		/// </summary>
		[Column("request_issue_needs_syncing"), JsonProperty("request_issue_needs_syncing"), JsonConverter(typeof(ALVITIA.Standard.JsonConverters.UnsignedIntConverter))]
		public uint request_issue_needs_syncing
		{
			get => GetPropertyValue<uint>(PropertyNames.request_issue_needs_syncing);
			set => SetPropertyValue<uint>(PropertyNames.request_issue_needs_syncing, value);
		}

		/// <summary>
		/// String getters turn a stored null into an empty string, so callers such as GetTextAsync
		/// can test with string.IsNullOrEmpty without a null check. Setters pass the value on
		/// unchanged.
		/// </summary>
		[Column("request_issue_action_status_delivery"), JsonProperty("request_issue_action_status_delivery")]
		public string request_issue_action_status_delivery
		{
			get => GetPropertyValue<string>(PropertyNames.request_issue_action_status_delivery) ?? string.Empty;
			set => SetPropertyValue<string>(PropertyNames.request_issue_action_status_delivery, value);
		}

		[Column("request_issue_action_status_done"), JsonProperty("request_issue_action_status_done")]
		public string request_issue_action_status_done
		{
			get => GetPropertyValue<string>(PropertyNames.request_issue_action_status_done) ?? string.Empty;
			set => SetPropertyValue<string>(PropertyNames.request_issue_action_status_done, value);
		}

		[Column("request_issue_action_status_drive"), JsonProperty("request_issue_action_status_drive")]
		public string request_issue_action_status_drive
		{
			get => GetPropertyValue<string>(PropertyNames.request_issue_action_status_drive) ?? string.Empty;
			set => SetPropertyValue<string>(PropertyNames.request_issue_action_status_drive, value);
		}

		[Column("request_issue_action_status_photo"), JsonProperty("request_issue_action_status_photo")]
		public string request_issue_action_status_photo
		{
			get => GetPropertyValue<string>(PropertyNames.request_issue_action_status_photo) ?? string.Empty;
			set => SetPropertyValue<string>(PropertyNames.request_issue_action_status_photo, value);
		}

		[Column("request_issue_action_status_pickup"), JsonProperty("request_issue_action_status_pickup")]
		public string request_issue_action_status_pickup
		{
			get => GetPropertyValue<string>(PropertyNames.request_issue_action_status_pickup) ?? string.Empty;
			set => SetPropertyValue<string>(PropertyNames.request_issue_action_status_pickup, value);
		}

		[Column("request_issue_action_status_text"), JsonProperty("request_issue_action_status_text")]
		public string request_issue_action_status_text
		{
			get => GetPropertyValue<string>(PropertyNames.request_issue_action_status_text) ?? string.Empty;
			set => SetPropertyValue<string>(PropertyNames.request_issue_action_status_text, value);
		}

		/// <summary>
		/// Time columns are held as UnixTimestamp and use UnixTimestampWrittenOutConverter for
		/// Json. OnSaving can also set some of these columns, because it builds names of the form
		/// request_issue_time_ plus the lowered status type or name.
		/// </summary>
		[Column("request_issue_action_time_delivery"), JsonProperty("request_issue_action_time_delivery"), JsonConverter(typeof(ALVITIA.Standard.JsonConverters.UnixTimestampWrittenOutConverter))]
		public UnixTimestamp request_issue_action_time_delivery
		{
			get => GetPropertyValue<UnixTimestamp>(PropertyNames.request_issue_action_time_delivery);
			set => SetPropertyValue<UnixTimestamp>(PropertyNames.request_issue_action_time_delivery, value);
		}

		[Column("request_issue_action_time_done"), JsonProperty("request_issue_action_time_done"), JsonConverter(typeof(ALVITIA.Standard.JsonConverters.UnixTimestampWrittenOutConverter))]
		public UnixTimestamp request_issue_action_time_done
		{
			get => GetPropertyValue<UnixTimestamp>(PropertyNames.request_issue_action_time_done);
			set => SetPropertyValue<UnixTimestamp>(PropertyNames.request_issue_action_time_done, value);
		}

		[Column("request_issue_action_time_drive"), JsonProperty("request_issue_action_time_drive"), JsonConverter(typeof(ALVITIA.Standard.JsonConverters.UnixTimestampWrittenOutConverter))]
		public UnixTimestamp request_issue_action_time_drive
		{
			get => GetPropertyValue<UnixTimestamp>(PropertyNames.request_issue_action_time_drive);
			set => SetPropertyValue<UnixTimestamp>(PropertyNames.request_issue_action_time_drive, value);
		}

		[Column("request_issue_action_time_photo"), JsonProperty("request_issue_action_time_photo"), JsonConverter(typeof(ALVITIA.Standard.JsonConverters.UnixTimestampWrittenOutConverter))]
		public UnixTimestamp request_issue_action_time_photo
		{
			get => GetPropertyValue<UnixTimestamp>(PropertyNames.request_issue_action_time_photo);
			set => SetPropertyValue<UnixTimestamp>(PropertyNames.request_issue_action_time_photo, value);
		}

		[Column("request_issue_action_time_pickup"), JsonProperty("request_issue_action_time_pickup"), JsonConverter(typeof(ALVITIA.Standard.JsonConverters.UnixTimestampWrittenOutConverter))]
		public UnixTimestamp request_issue_action_time_pickup
		{
			get => GetPropertyValue<UnixTimestamp>(PropertyNames.request_issue_action_time_pickup);
			set => SetPropertyValue<UnixTimestamp>(PropertyNames.request_issue_action_time_pickup, value);
		}

		[Column("request_issue_action_time_text"), JsonProperty("request_issue_action_time_text"), JsonConverter(typeof(ALVITIA.Standard.JsonConverters.UnixTimestampWrittenOutConverter))]
		public UnixTimestamp request_issue_action_time_text
		{
			get => GetPropertyValue<UnixTimestamp>(PropertyNames.request_issue_action_time_text);
			set => SetPropertyValue<UnixTimestamp>(PropertyNames.request_issue_action_time_text, value);
		}

		/// <summary>
		/// Budget is held as free text, not as a number, unlike request_issue_costs below.
		/// </summary>
		[Column("request_issue_budget"), JsonProperty("request_issue_budget")]
		public string request_issue_budget
		{
			get => GetPropertyValue<string>(PropertyNames.request_issue_budget) ?? string.Empty;
			set => SetPropertyValue<string>(PropertyNames.request_issue_budget, value);
		}

		/// <summary>
		/// The check flag and its date are separate columns. Setting one does not change the other.
		/// </summary>
		[Column("request_issue_check"), JsonProperty("request_issue_check"), JsonConverter(typeof(ALVITIA.Standard.JsonConverters.UnsignedIntConverter))]
		public uint request_issue_check
		{
			get => GetPropertyValue<uint>(PropertyNames.request_issue_check);
			set => SetPropertyValue<uint>(PropertyNames.request_issue_check, value);
		}

		[Column("request_issue_check_date"), JsonProperty("request_issue_check_date"), JsonConverter(typeof(ALVITIA.Standard.JsonConverters.UnixTimestampWrittenOutConverter))]
		public UnixTimestamp request_issue_check_date
		{
			get => GetPropertyValue<UnixTimestamp>(PropertyNames.request_issue_check_date);
			set => SetPropertyValue<UnixTimestamp>(PropertyNames.request_issue_check_date, value);
		}

		[Column("request_issue_checkin_time"), JsonProperty("request_issue_checkin_time"), JsonConverter(typeof(ALVITIA.Standard.JsonConverters.UnixTimestampWrittenOutConverter))]
		public UnixTimestamp request_issue_checkin_time
		{
			get => GetPropertyValue<UnixTimestamp>(PropertyNames.request_issue_checkin_time);
			set => SetPropertyValue<UnixTimestamp>(PropertyNames.request_issue_checkin_time, value);
		}

		[Column("request_issue_checkout_time"), JsonProperty("request_issue_checkout_time"), JsonConverter(typeof(ALVITIA.Standard.JsonConverters.UnixTimestampWrittenOutConverter))]
		public UnixTimestamp request_issue_checkout_time
		{
			get => GetPropertyValue<UnixTimestamp>(PropertyNames.request_issue_checkout_time);
			set => SetPropertyValue<UnixTimestamp>(PropertyNames.request_issue_checkout_time, value);
		}

		[Column("request_issue_cost_center"), JsonProperty("request_issue_cost_center")]
		public string request_issue_cost_center
		{
			get => GetPropertyValue<string>(PropertyNames.request_issue_cost_center) ?? string.Empty;
			set => SetPropertyValue<string>(PropertyNames.request_issue_cost_center, value);
		}

		/// <summary>
		/// Nullable, so a cost that was never entered (null) stays distinct from a cost of zero.
		/// NullableDoubleConverter handles the Json form.
		/// </summary>
		[Column("request_issue_costs"), JsonProperty("request_issue_costs"), JsonConverter(typeof(ALVITIA.Standard.JsonConverters.NullableDoubleConverter))]
		public double? request_issue_costs
		{
			get => GetPropertyValue<double?>(PropertyNames.request_issue_costs);
			set => SetPropertyValue<double?>(PropertyNames.request_issue_costs, value);
		}

		[Column("request_issue_costs_external"), JsonProperty("request_issue_costs_external"), JsonConverter(typeof(ALVITIA.Standard.JsonConverters.NullableDoubleConverter))]
		public double? request_issue_costs_external
		{
			get => GetPropertyValue<double?>(PropertyNames.request_issue_costs_external);
			set => SetPropertyValue<double?>(PropertyNames.request_issue_costs_external, value);
		}

		/// <summary>
		/// Approval of the external costs is its own uint flag, separate from
		/// request_issue_costs_is_approved.
		/// </summary>
		[Column("request_issue_costs_external_is_approved"), JsonProperty("request_issue_costs_external_is_approved"), JsonConverter(typeof(ALVITIA.Standard.JsonConverters.UnsignedIntConverter))]
		public uint request_issue_costs_external_is_approved
		{
			get => GetPropertyValue<uint>(PropertyNames.request_issue_costs_external_is_approved);
			set => SetPropertyValue<uint>(PropertyNames.request_issue_costs_external_is_approved, value);
		}

		[Column("request_issue_costs_is_approved"), JsonProperty("request_issue_costs_is_approved"), JsonConverter(typeof(ALVITIA.Standard.JsonConverters.UnsignedIntConverter))]
		public uint request_issue_costs_is_approved
		{
			get => GetPropertyValue<uint>(PropertyNames.request_issue_costs_is_approved);
			set => SetPropertyValue<uint>(PropertyNames.request_issue_costs_is_approved, value);
		}

		/// <summary>
		/// The estimated date is stored as a string, while request_issue_date_finished and
		/// request_issue_date_load use UnixTimestamp.
		/// </summary>
		[Column("request_issue_date_estimated"), JsonProperty("request_issue_date_estimated")]
		public string request_issue_date_estimated
		{
			get => GetPropertyValue<string>(PropertyNames.request_issue_date_estimated) ?? string.Empty;
			set => SetPropertyValue<string>(PropertyNames.request_issue_date_estimated, value);
		}

		[Column("request_issue_date_finished"), JsonProperty("request_issue_date_finished"), JsonConverter(typeof(ALVITIA.Standard.JsonConverters.UnixTimestampWrittenOutConverter))]
		public UnixTimestamp request_issue_date_finished
		{
			get => GetPropertyValue<UnixTimestamp>(PropertyNames.request_issue_date_finished);
			set => SetPropertyValue<UnixTimestamp>(PropertyNames.request_issue_date_finished, value);
		}

		[Column("request_issue_date_load"), JsonProperty("request_issue_date_load"), JsonConverter(typeof(ALVITIA.Standard.JsonConverters.UnixTimestampWrittenOutConverter))]
		public UnixTimestamp request_issue_date_load
		{
			get => GetPropertyValue<UnixTimestamp>(PropertyNames.request_issue_date_load);
			set => SetPropertyValue<UnixTimestamp>(PropertyNames.request_issue_date_load, value);
		}

		/// <summary>
		/// Like request_issue_date_estimated, the target date is text, not a timestamp.
		/// </summary>
		[Column("request_issue_date_target"), JsonProperty("request_issue_date_target")]
		public string request_issue_date_target
		{
			get => GetPropertyValue<string>(PropertyNames.request_issue_date_target) ?? string.Empty;
			set => SetPropertyValue<string>(PropertyNames.request_issue_date_target, value);
		}

		[Column("request_issue_delivery_addr_city"), JsonProperty("request_issue_delivery_addr_city")]
		public string request_issue_delivery_addr_city
		{
			get => GetPropertyValue<string>(PropertyNames.request_issue_delivery_addr_city) ?? string.Empty;
			set => SetPropertyValue<string>(PropertyNames.request_issue_delivery_addr_city, value);
		}

		/// <summary>
		/// Address references are RowIdentifier values, held the same way as the other id columns
		/// in this class.
		/// </summary>
		[Column("request_issue_delivery_addr_country_id"), JsonProperty("request_issue_delivery_addr_country_id")]
		public RowIdentifier request_issue_delivery_addr_country_id
		{
			get => GetPropertyValue<RowIdentifier>(PropertyNames.request_issue_delivery_addr_country_id);
			set => SetPropertyValue<RowIdentifier>(PropertyNames.request_issue_delivery_addr_country_id, value);
		}

		[Column("request_issue_delivery_addr_country_state_id"), JsonProperty("request_issue_delivery_addr_country_state_id")]
		public RowIdentifier request_issue_delivery_addr_country_state_id
		{
			get => GetPropertyValue<RowIdentifier>(PropertyNames.request_issue_delivery_addr_country_state_id);
			set => SetPropertyValue<RowIdentifier>(PropertyNames.request_issue_delivery_addr_country_state_id, value);
		}

		[Column("request_issue_delivery_addr_street"), JsonProperty("request_issue_delivery_addr_street")]
		public string request_issue_delivery_addr_street
		{
			get => GetPropertyValue<string>(PropertyNames.request_issue_delivery_addr_street) ?? string.Empty;
			set => SetPropertyValue<string>(PropertyNames.request_issue_delivery_addr_street, value);
		}

		[Column("request_issue_delivery_addr_street2"), JsonProperty("request_issue_delivery_addr_street2")]
		public string request_issue_delivery_addr_street2
		{
			get => GetPropertyValue<string>(PropertyNames.request_issue_delivery_addr_street2) ?? string.Empty;
			set => SetPropertyValue<string>(PropertyNames.request_issue_delivery_addr_street2, value);
		}

		[Column("request_issue_delivery_addr_zip"), JsonProperty("request_issue_delivery_addr_zip")]
		public string request_issue_delivery_addr_zip
		{
			get => GetPropertyValue<string>(PropertyNames.request_issue_delivery_addr_zip) ?? string.Empty;
			set => SetPropertyValue<string>(PropertyNames.request_issue_delivery_addr_zip, value);
		}

		/// <summary>
		/// Delivery, pickup and preparation each have their own company id column.
		/// </summary>
		[Column("request_issue_delivery_company_id"), JsonProperty("request_issue_delivery_company_id")]
		public RowIdentifier request_issue_delivery_company_id
		{
			get => GetPropertyValue<RowIdentifier>(PropertyNames.request_issue_delivery_company_id);
			set => SetPropertyValue<RowIdentifier>(PropertyNames.request_issue_delivery_company_id, value);
		}

		[Column("request_issue_delivery_name"), JsonProperty("request_issue_delivery_name")]
		public string request_issue_delivery_name
		{
			get => GetPropertyValue<string>(PropertyNames.request_issue_delivery_name) ?? string.Empty;
			set => SetPropertyValue<string>(PropertyNames.request_issue_delivery_name, value);
		}

		[Column("request_issue_delivery_name_more"), JsonProperty("request_issue_delivery_name_more")]
		public string request_issue_delivery_name_more
		{
			get => GetPropertyValue<string>(PropertyNames.request_issue_delivery_name_more) ?? string.Empty;
			set => SetPropertyValue<string>(PropertyNames.request_issue_delivery_name_more, value);
		}

		[Column("request_issue_delivery_type"), JsonProperty("request_issue_delivery_type")]
		public string request_issue_delivery_type
		{
			get => GetPropertyValue<string>(PropertyNames.request_issue_delivery_type) ?? string.Empty;
			set => SetPropertyValue<string>(PropertyNames.request_issue_delivery_type, value);
		}

		[Column("request_issue_delivery_user_address_id"), JsonProperty("request_issue_delivery_user_address_id")]
		public RowIdentifier request_issue_delivery_user_address_id
		{
			get => GetPropertyValue<RowIdentifier>(PropertyNames.request_issue_delivery_user_address_id);
			set => SetPropertyValue<RowIdentifier>(PropertyNames.request_issue_delivery_user_address_id, value);
		}

		[Column("request_issue_description"), JsonProperty("request_issue_description")]
		public string request_issue_description
		{
			get => GetPropertyValue<string>(PropertyNames.request_issue_description) ?? string.Empty;
			set => SetPropertyValue<string>(PropertyNames.request_issue_description, value);
		}

		/// <summary>
		/// Held as text, not as a RowIdentifier, unlike the other id columns.
		/// </summary>
		[Column("request_issue_dfd_order_id"), JsonProperty("request_issue_dfd_order_id")]
		public string request_issue_dfd_order_id
		{
			get => GetPropertyValue<string>(PropertyNames.request_issue_dfd_order_id) ?? string.Empty;
			set => SetPropertyValue<string>(PropertyNames.request_issue_dfd_order_id, value);
		}

		/// <summary>
		/// Marked Indexed, like the tour guid, planned user, issue group, shop, assignee, creator
		/// and modifier columns.
		/// </summary>
		[Column("request_issue_division_id"), JsonProperty("request_issue_division_id"), Indexed]
		public RowIdentifier request_issue_division_id
		{
			get => GetPropertyValue<RowIdentifier>(PropertyNames.request_issue_division_id);
			set => SetPropertyValue<RowIdentifier>(PropertyNames.request_issue_division_id, value);
		}

		/// <summary>
		/// Duration is a plain uint. Its unit is not set by this class.
		/// </summary>
		[Column("request_issue_duration"), JsonProperty("request_issue_duration"), JsonConverter(typeof(ALVITIA.Standard.JsonConverters.UnsignedIntConverter))]
		public uint request_issue_duration
		{
			get => GetPropertyValue<uint>(PropertyNames.request_issue_duration);
			set => SetPropertyValue<uint>(PropertyNames.request_issue_duration, value);
		}

		[Column("request_issue_extrabilling"), JsonProperty("request_issue_extrabilling")]
		public string request_issue_extrabilling
		{
			get => GetPropertyValue<string>(PropertyNames.request_issue_extrabilling) ?? string.Empty;
			set => SetPropertyValue<string>(PropertyNames.request_issue_extrabilling, value);
		}

		/// <summary>
		/// Finished and print flags are uint values, so any non-zero number is stored as given.
		/// </summary>
		[Column("request_issue_is_finished"), JsonProperty("request_issue_is_finished"), JsonConverter(typeof(ALVITIA.Standard.JsonConverters.UnsignedIntConverter))]
		public uint request_issue_is_finished
		{
			get => GetPropertyValue<uint>(PropertyNames.request_issue_is_finished);
			set => SetPropertyValue<uint>(PropertyNames.request_issue_is_finished, value);
		}

		[Column("request_issue_is_print"), JsonProperty("request_issue_is_print"), JsonConverter(typeof(ALVITIA.Standard.JsonConverters.UnsignedIntConverter))]
		public uint request_issue_is_print
		{
			get => GetPropertyValue<uint>(PropertyNames.request_issue_is_print);
			set => SetPropertyValue<uint>(PropertyNames.request_issue_is_print, value);
		}

		[Column("request_issue_material_required"), JsonProperty("request_issue_material_required")]
		public string request_issue_material_required
		{
			get => GetPropertyValue<string>(PropertyNames.request_issue_material_required) ?? string.Empty;
			set => SetPropertyValue<string>(PropertyNames.request_issue_material_required, value);
		}

		[Column("request_issue_pickup_company_id"), JsonProperty("request_issue_pickup_company_id")]
		public RowIdentifier request_issue_pickup_company_id
		{
			get => GetPropertyValue<RowIdentifier>(PropertyNames.request_issue_pickup_company_id);
			set => SetPropertyValue<RowIdentifier>(PropertyNames.request_issue_pickup_company_id, value);
		}

		[Column("request_issue_pickup_type"), JsonProperty("request_issue_pickup_type")]
		public string request_issue_pickup_type
		{
			get => GetPropertyValue<string>(PropertyNames.request_issue_pickup_type) ?? string.Empty;
			set => SetPropertyValue<string>(PropertyNames.request_issue_pickup_type, value);
		}

		[Column("request_issue_planned_date"), JsonProperty("request_issue_planned_date"), JsonConverter(typeof(ALVITIA.Standard.JsonConverters.UnixTimestampWrittenOutConverter))]
		public UnixTimestamp request_issue_planned_date
		{
			get => GetPropertyValue<UnixTimestamp>(PropertyNames.request_issue_planned_date);
			set => SetPropertyValue<UnixTimestamp>(PropertyNames.request_issue_planned_date, value);
		}

		/// <summary>
		/// Tour day and tour index are nullable, so an issue with no tour slot keeps null instead
		/// of 0.
		/// </summary>
		[Column("request_issue_planned_tourplanner_tour_day"), JsonProperty("request_issue_planned_tourplanner_tour_day"), JsonConverter(typeof(ALVITIA.Standard.JsonConverters.NullableIntConverter))]
		public int? request_issue_planned_tourplanner_tour_day
		{
			get => GetPropertyValue<int?>(PropertyNames.request_issue_planned_tourplanner_tour_day);
			set => SetPropertyValue<int?>(PropertyNames.request_issue_planned_tourplanner_tour_day, value);
		}

		/// <summary>
		/// The tour guid is a string that is also Indexed, and an unset guid reads back as an empty
		/// string.
		/// </summary>
		[Column("request_issue_planned_tourplanner_tour_guid"), JsonProperty("request_issue_planned_tourplanner_tour_guid"), Indexed]
		public string request_issue_planned_tourplanner_tour_guid
		{
			get => GetPropertyValue<string>(PropertyNames.request_issue_planned_tourplanner_tour_guid) ?? string.Empty;
			set => SetPropertyValue<string>(PropertyNames.request_issue_planned_tourplanner_tour_guid, value);
		}

		[Column("request_issue_planned_tourplanner_tour_index"), JsonProperty("request_issue_planned_tourplanner_tour_index"), JsonConverter(typeof(ALVITIA.Standard.JsonConverters.NullableIntConverter))]
		public int? request_issue_planned_tourplanner_tour_index
		{
			get => GetPropertyValue<int?>(PropertyNames.request_issue_planned_tourplanner_tour_index);
			set => SetPropertyValue<int?>(PropertyNames.request_issue_planned_tourplanner_tour_index, value);
		}

		/// <summary>
		/// The planned user is an Indexed RowIdentifier. It sits apart from the assignee, creator
		/// and modifier columns further down.
		/// </summary>
		[Column("request_issue_planned_user_id"), JsonProperty("request_issue_planned_user_id"), Indexed]
		public RowIdentifier request_issue_planned_user_id
		{
			get => GetPropertyValue<RowIdentifier>(PropertyNames.request_issue_planned_user_id);
			set => SetPropertyValue<RowIdentifier>(PropertyNames.request_issue_planned_user_id, value);
		}

		[Column("request_issue_postool_condition1"), JsonProperty("request_issue_postool_condition1")]
		public string request_issue_postool_condition1
		{
			get => GetPropertyValue<string>(PropertyNames.request_issue_postool_condition1);
			set => SetPropertyValue<string>(PropertyNames.request_issue_postool_condition1, value);
		}

		/// <summary>
		/// The four postool ids and the four product ids each come as numbered slots 1 to 4, with
		/// matching type columns further down.
		/// </summary>
		[Column("request_issue_postool_id1"), JsonProperty("request_issue_postool_id1")]
		public RowIdentifier request_issue_postool_id1
		{
			get => GetPropertyValue<RowIdentifier>(PropertyNames.request_issue_postool_id1);
			set => SetPropertyValue<RowIdentifier>(PropertyNames.request_issue_postool_id1, value);
		}

		[Column("request_issue_postool_id2"), JsonProperty("request_issue_postool_id2")]
		public RowIdentifier request_issue_postool_id2
		{
			get => GetPropertyValue<RowIdentifier>(PropertyNames.request_issue_postool_id2);
			set => SetPropertyValue<RowIdentifier>(PropertyNames.request_issue_postool_id2, value);
		}

		[Column("request_issue_postool_id3"), JsonProperty("request_issue_postool_id3")]
		public RowIdentifier request_issue_postool_id3
		{
			get => GetPropertyValue<RowIdentifier>(PropertyNames.request_issue_postool_id3);
			set => SetPropertyValue<RowIdentifier>(PropertyNames.request_issue_postool_id3, value);
		}

		[Column("request_issue_postool_id4"), JsonProperty("request_issue_postool_id4")]
		public RowIdentifier request_issue_postool_id4
		{
			get => GetPropertyValue<RowIdentifier>(PropertyNames.request_issue_postool_id4);
			set => SetPropertyValue<RowIdentifier>(PropertyNames.request_issue_postool_id4, value);
		}

		[Column("request_issue_preparation_company_id"), JsonProperty("request_issue_preparation_company_id")]
		public RowIdentifier request_issue_preparation_company_id
		{
			get => GetPropertyValue<RowIdentifier>(PropertyNames.request_issue_preparation_company_id);
			set => SetPropertyValue<RowIdentifier>(PropertyNames.request_issue_preparation_company_id, value);
		}

		[Column("request_issue_priority"), JsonProperty("request_issue_priority")]
		public string request_issue_priority
		{
			get => GetPropertyValue<string>(PropertyNames.request_issue_priority) ?? string.Empty;
			set => SetPropertyValue<string>(PropertyNames.request_issue_priority, value);
		}

		[Column("request_issue_product_id1"), JsonProperty("request_issue_product_id1")]
		public RowIdentifier request_issue_product_id1
		{
			get => GetPropertyValue<RowIdentifier>(PropertyNames.request_issue_product_id1);
			set => SetPropertyValue<RowIdentifier>(PropertyNames.request_issue_product_id1, value);
		}

		[Column("request_issue_product_id2"), JsonProperty("request_issue_product_id2")]
		public RowIdentifier request_issue_product_id2
		{
			get => GetPropertyValue<RowIdentifier>(PropertyNames.request_issue_product_id2);
			set => SetPropertyValue<RowIdentifier>(PropertyNames.request_issue_product_id2, value);
		}

		[Column("request_issue_product_id3"), JsonProperty("request_issue_product_id3")]
		public RowIdentifier request_issue_product_id3
		{
			get => GetPropertyValue<RowIdentifier>(PropertyNames.request_issue_product_id3);
			set => SetPropertyValue<RowIdentifier>(PropertyNames.request_issue_product_id3, value);
		}

		[Column("request_issue_product_id4"), JsonProperty("request_issue_product_id4")]
		public RowIdentifier request_issue_product_id4
		{
			get => GetPropertyValue<RowIdentifier>(PropertyNames.request_issue_product_id4);
			set => SetPropertyValue<RowIdentifier>(PropertyNames.request_issue_product_id4, value);
		}

		[Column("request_issue_provider"), JsonProperty("request_issue_provider")]
		public string request_issue_provider
		{
			get => GetPropertyValue<string>(PropertyNames.request_issue_provider) ?? string.Empty;
			set => SetPropertyValue<string>(PropertyNames.request_issue_provider, value);
		}

		/// <summary>
		/// GetLinkedIssues reads this group id, and the value 0 means the issue belongs to no
		/// group.
		/// </summary>
		[Column("request_issue_request_issue_group_id"), JsonProperty("request_issue_request_issue_group_id"), Indexed]
		public RowIdentifier request_issue_request_issue_group_id
		{
			get => GetPropertyValue<RowIdentifier>(PropertyNames.request_issue_request_issue_group_id);
			set => SetPropertyValue<RowIdentifier>(PropertyNames.request_issue_request_issue_group_id, value);
		}

		/// <summary>
		/// This id drives GetRequestStatus, IFormEntity.status_id and IFormEntity.GetStatus, so
		/// changing it changes the status, the titles and the OnSaving timestamps.
		/// </summary>
		[Column("request_issue_request_status_id"), JsonProperty("request_issue_request_status_id")]
		public RowIdentifier request_issue_request_status_id
		{
			get => GetPropertyValue<RowIdentifier>(PropertyNames.request_issue_request_status_id);
			set => SetPropertyValue<RowIdentifier>(PropertyNames.request_issue_request_status_id, value);
		}

		[Column("request_issue_resolution"), JsonProperty("request_issue_resolution")]
		public string request_issue_resolution
		{
			get => GetPropertyValue<string>(PropertyNames.request_issue_resolution) ?? string.Empty;
			set => SetPropertyValue<string>(PropertyNames.request_issue_resolution, value);
		}

		[Column("request_issue_review_dfd"), JsonProperty("request_issue_review_dfd")]
		public string request_issue_review_dfd
		{
			get => GetPropertyValue<string>(PropertyNames.request_issue_review_dfd) ?? string.Empty;
			set => SetPropertyValue<string>(PropertyNames.request_issue_review_dfd, value);
		}

		[Column("request_issue_shop_contact_id"), JsonProperty("request_issue_shop_contact_id")]
		public RowIdentifier request_issue_shop_contact_id
		{
			get => GetPropertyValue<RowIdentifier>(PropertyNames.request_issue_shop_contact_id);
			set => SetPropertyValue<RowIdentifier>(PropertyNames.request_issue_shop_contact_id, value);
		}

		/// <summary>
		/// Exposed to forms as IFormEntity.shop_id, and GetShop follows it to the shop row.
		/// </summary>
		[Column("request_issue_shop_id"), JsonProperty("request_issue_shop_id"), Indexed]
		public RowIdentifier request_issue_shop_id
		{
			get => GetPropertyValue<RowIdentifier>(PropertyNames.request_issue_shop_id);
			set => SetPropertyValue<RowIdentifier>(PropertyNames.request_issue_shop_id, value);
		}

		/// <summary>
		/// Source table and source entity id are stored as a name and id pair.
		/// </summary>
		[Column("request_issue_source_entity_id"), JsonProperty("request_issue_source_entity_id")]
		public RowIdentifier request_issue_source_entity_id
		{
			get => GetPropertyValue<RowIdentifier>(PropertyNames.request_issue_source_entity_id);
			set => SetPropertyValue<RowIdentifier>(PropertyNames.request_issue_source_entity_id, value);
		}

		[Column("request_issue_source_table"), JsonProperty("request_issue_source_table")]
		public string request_issue_source_table
		{
			get => GetPropertyValue<string>(PropertyNames.request_issue_source_table) ?? string.Empty;
			set => SetPropertyValue<string>(PropertyNames.request_issue_source_table, value);
		}

		/// <summary>
		/// The target shop is a separate column from request_issue_shop_id and is not what
		/// IFormEntity.shop_id returns.
		/// </summary>
		[Column("request_issue_target_shop_id"), JsonProperty("request_issue_target_shop_id")]
		public RowIdentifier request_issue_target_shop_id
		{
			get => GetPropertyValue<RowIdentifier>(PropertyNames.request_issue_target_shop_id);
			set => SetPropertyValue<RowIdentifier>(PropertyNames.request_issue_target_shop_id, value);
		}

		/// <summary>
		/// The status time columns that follow are the names OnSaving can build from a status type
		/// or name, such as request_issue_time_closed.
		/// </summary>
		[Column("request_issue_time_accepted"), JsonProperty("request_issue_time_accepted"), JsonConverter(typeof(ALVITIA.Standard.JsonConverters.UnixTimestampWrittenOutConverter))]
		public UnixTimestamp request_issue_time_accepted
		{
			get => GetPropertyValue<UnixTimestamp>(PropertyNames.request_issue_time_accepted);
			set => SetPropertyValue<UnixTimestamp>(PropertyNames.request_issue_time_accepted, value);
		}

		[Column("request_issue_time_approved"), JsonProperty("request_issue_time_approved"), JsonConverter(typeof(ALVITIA.Standard.JsonConverters.UnixTimestampWrittenOutConverter))]
		public UnixTimestamp request_issue_time_approved
		{
			get => GetPropertyValue<UnixTimestamp>(PropertyNames.request_issue_time_approved);
			set => SetPropertyValue<UnixTimestamp>(PropertyNames.request_issue_time_approved, value);
		}

		[Column("request_issue_time_assigned"), JsonProperty("request_issue_time_assigned"), JsonConverter(typeof(ALVITIA.Standard.JsonConverters.UnixTimestampWrittenOutConverter))]
		public UnixTimestamp request_issue_time_assigned
		{
			get => GetPropertyValue<UnixTimestamp>(PropertyNames.request_issue_time_assigned);
			set => SetPropertyValue<UnixTimestamp>(PropertyNames.request_issue_time_assigned, value);
		}

		[Column("request_issue_time_closed"), JsonProperty("request_issue_time_closed"), JsonConverter(typeof(ALVITIA.Standard.JsonConverters.UnixTimestampWrittenOutConverter))]
		public UnixTimestamp request_issue_time_closed
		{
			get => GetPropertyValue<UnixTimestamp>(PropertyNames.request_issue_time_closed);
			set => SetPropertyValue<UnixTimestamp>(PropertyNames.request_issue_time_closed, value);
		}

		[Column("request_issue_time_created"), JsonProperty("request_issue_time_created"), JsonConverter(typeof(ALVITIA.Standard.JsonConverters.UnixTimestampWrittenOutConverter))]
		public UnixTimestamp request_issue_time_created
		{
			get => GetPropertyValue<UnixTimestamp>(PropertyNames.request_issue_time_created);
			set => SetPropertyValue<UnixTimestamp>(PropertyNames.request_issue_time_created, value);
		}

		[Column("request_issue_time_declined"), JsonProperty("request_issue_time_declined"), JsonConverter(typeof(ALVITIA.Standard.JsonConverters.UnixTimestampWrittenOutConverter))]
		public UnixTimestamp request_issue_time_declined
		{
			get => GetPropertyValue<UnixTimestamp>(PropertyNames.request_issue_time_declined);
			set => SetPropertyValue<UnixTimestamp>(PropertyNames.request_issue_time_declined, value);
		}

		[Column("request_issue_time_modified"), JsonProperty("request_issue_time_modified"), JsonConverter(typeof(ALVITIA.Standard.JsonConverters.UnixTimestampWrittenOutConverter))]
		public UnixTimestamp request_issue_time_modified
		{
			get => GetPropertyValue<UnixTimestamp>(PropertyNames.request_issue_time_modified);
			set => SetPropertyValue<UnixTimestamp>(PropertyNames.request_issue_time_modified, value);
		}

		[Column("request_issue_time_open"), JsonProperty("request_issue_time_open"), JsonConverter(typeof(ALVITIA.Standard.JsonConverters.UnixTimestampWrittenOutConverter))]
		public UnixTimestamp request_issue_time_open
		{
			get => GetPropertyValue<UnixTimestamp>(PropertyNames.request_issue_time_open);
			set => SetPropertyValue<UnixTimestamp>(PropertyNames.request_issue_time_open, value);
		}

		[Column("request_issue_time_progress"), JsonProperty("request_issue_time_progress"), JsonConverter(typeof(ALVITIA.Standard.JsonConverters.UnixTimestampWrittenOutConverter))]
		public UnixTimestamp request_issue_time_progress
		{
			get => GetPropertyValue<UnixTimestamp>(PropertyNames.request_issue_time_progress);
			set => SetPropertyValue<UnixTimestamp>(PropertyNames.request_issue_time_progress, value);
		}

		[Column("request_issue_time_reopened"), JsonProperty("request_issue_time_reopened"), JsonConverter(typeof(ALVITIA.Standard.JsonConverters.UnixTimestampWrittenOutConverter))]
		public UnixTimestamp request_issue_time_reopened
		{
			get => GetPropertyValue<UnixTimestamp>(PropertyNames.request_issue_time_reopened);
			set => SetPropertyValue<UnixTimestamp>(PropertyNames.request_issue_time_reopened, value);
		}

		[Column("request_issue_time_resolved"), JsonProperty("request_issue_time_resolved"), JsonConverter(typeof(ALVITIA.Standard.JsonConverters.UnixTimestampWrittenOutConverter))]
		public UnixTimestamp request_issue_time_resolved
		{
			get => GetPropertyValue<UnixTimestamp>(PropertyNames.request_issue_time_resolved);
			set => SetPropertyValue<UnixTimestamp>(PropertyNames.request_issue_time_resolved, value);
		}

		/// <summary>
		/// GetTextAsync appends this title under the header name when it is not empty.
		/// </summary>
		[Column("request_issue_title"), JsonProperty("request_issue_title")]
		public string request_issue_title
		{
			get => GetPropertyValue<string>(PropertyNames.request_issue_title) ?? string.Empty;
			set => SetPropertyValue<string>(PropertyNames.request_issue_title, value);
		}

		[Column("request_issue_type_postool_id1"), JsonProperty("request_issue_type_postool_id1")]
		public RowIdentifier request_issue_type_postool_id1
		{
			get => GetPropertyValue<RowIdentifier>(PropertyNames.request_issue_type_postool_id1);
			set => SetPropertyValue<RowIdentifier>(PropertyNames.request_issue_type_postool_id1, value);
		}

		[Column("request_issue_type_postool_id2"), JsonProperty("request_issue_type_postool_id2")]
		public RowIdentifier request_issue_type_postool_id2
		{
			get => GetPropertyValue<RowIdentifier>(PropertyNames.request_issue_type_postool_id2);
			set => SetPropertyValue<RowIdentifier>(PropertyNames.request_issue_type_postool_id2, value);
		}

		[Column("request_issue_type_postool_id3"), JsonProperty("request_issue_type_postool_id3")]
		public RowIdentifier request_issue_type_postool_id3
		{
			get => GetPropertyValue<RowIdentifier>(PropertyNames.request_issue_type_postool_id3);
			set => SetPropertyValue<RowIdentifier>(PropertyNames.request_issue_type_postool_id3, value);
		}

		[Column("request_issue_type_postool_id4"), JsonProperty("request_issue_type_postool_id4")]
		public RowIdentifier request_issue_type_postool_id4
		{
			get => GetPropertyValue<RowIdentifier>(PropertyNames.request_issue_type_postool_id4);
			set => SetPropertyValue<RowIdentifier>(PropertyNames.request_issue_type_postool_id4, value);
		}

		[Column("request_issue_type_product_id1"), JsonProperty("request_issue_type_product_id1")]
		public RowIdentifier request_issue_type_product_id1
		{
			get => GetPropertyValue<RowIdentifier>(PropertyNames.request_issue_type_product_id1);
			set => SetPropertyValue<RowIdentifier>(PropertyNames.request_issue_type_product_id1, value);
		}

		[Column("request_issue_type_product_id2"), JsonProperty("request_issue_type_product_id2")]
		public RowIdentifier request_issue_type_product_id2
		{
			get => GetPropertyValue<RowIdentifier>(PropertyNames.request_issue_type_product_id2);
			set => SetPropertyValue<RowIdentifier>(PropertyNames.request_issue_type_product_id2, value);
		}

		[Column("request_issue_type_product_id3"), JsonProperty("request_issue_type_product_id3")]
		public RowIdentifier request_issue_type_product_id3
		{
			get => GetPropertyValue<RowIdentifier>(PropertyNames.request_issue_type_product_id3);
			set => SetPropertyValue<RowIdentifier>(PropertyNames.request_issue_type_product_id3, value);
		}

		[Column("request_issue_type_product_id4"), JsonProperty("request_issue_type_product_id4")]
		public RowIdentifier request_issue_type_product_id4
		{
			get => GetPropertyValue<RowIdentifier>(PropertyNames.request_issue_type_product_id4);
			set => SetPropertyValue<RowIdentifier>(PropertyNames.request_issue_type_product_id4, value);
		}

		/// <summary>
		/// Three approval user slots, numbered 1 to 3, separate from the Indexed assignee, creator
		/// and modifier ids.
		/// </summary>
		[Column("request_issue_user_id_approval1"), JsonProperty("request_issue_user_id_approval1")]
		public RowIdentifier request_issue_user_id_approval1
		{
			get => GetPropertyValue<RowIdentifier>(PropertyNames.request_issue_user_id_approval1);
			set => SetPropertyValue<RowIdentifier>(PropertyNames.request_issue_user_id_approval1, value);
		}

		[Column("request_issue_user_id_approval2"), JsonProperty("request_issue_user_id_approval2")]
		public RowIdentifier request_issue_user_id_approval2
		{
			get => GetPropertyValue<RowIdentifier>(PropertyNames.request_issue_user_id_approval2);
			set => SetPropertyValue<RowIdentifier>(PropertyNames.request_issue_user_id_approval2, value);
		}

		[Column("request_issue_user_id_approval3"), JsonProperty("request_issue_user_id_approval3")]
		public RowIdentifier request_issue_user_id_approval3
		{
			get => GetPropertyValue<RowIdentifier>(PropertyNames.request_issue_user_id_approval3);
			set => SetPropertyValue<RowIdentifier>(PropertyNames.request_issue_user_id_approval3, value);
		}

		[Column("request_issue_user_id_assignee"), JsonProperty("request_issue_user_id_assignee"), Indexed]
		public RowIdentifier request_issue_user_id_assignee
		{
			get => GetPropertyValue<RowIdentifier>(PropertyNames.request_issue_user_id_assignee);
			set => SetPropertyValue<RowIdentifier>(PropertyNames.request_issue_user_id_assignee, value);
		}

		[Column("request_issue_user_id_creator"), JsonProperty("request_issue_user_id_creator"), Indexed]
		public RowIdentifier request_issue_user_id_creator
		{
			get => GetPropertyValue<RowIdentifier>(PropertyNames.request_issue_user_id_creator);
			set => SetPropertyValue<RowIdentifier>(PropertyNames.request_issue_user_id_creator, value);
		}

		[Column("request_issue_user_id_modifier"), JsonProperty("request_issue_user_id_modifier"), Indexed]
		public RowIdentifier request_issue_user_id_modifier
		{
			get => GetPropertyValue<RowIdentifier>(PropertyNames.request_issue_user_id_modifier);
			set => SetPropertyValue<RowIdentifier>(PropertyNames.request_issue_user_id_modifier, value);
		}

		/// <summary>
		/// The long display name does not depend on status, type issue or label rules. It is the
		/// same uncustomized text as the short name, so it works with no async call.
		/// </summary>
		protected override string _getDisplayNameLong()
		{
			return GetHeaderNameUncustomized();
		}

		/// <summary>
		/// Same text as the long display name.
		/// </summary>
		protected override string _getDisplayNameShort()
		{
			return GetHeaderNameUncustomized();
		}

		/// <summary>
		/// Worked example: actions DONE with "OK", DONE with "NOT OK" and DRIVE with an empty
		/// status. NOT_OK fails for DONE (one is "OK") and for DRIVE (its status is empty, not "NOT
		/// OK"). OK fails because one DONE action is "NOT OK". IN_PROGRESS then holds because at
		/// least one action has a status.
		/// </summary>
		public RequestHeaderStatus GetHeaderStatus()
		{
			// Progress is worked out from the request actions tied to this issue. The checks run
			// in a fixed order: NOT_OK, then OK, then IN_PROGRESS, then NEW.
			var request_actions = this.Wrapper.Get<RequestActionService>().GetBy((RequestActionModel ra) => ra.request_action_request_issue_id == this.id);
			// Type and status compare as exact, case-sensitive strings, and "NOT OK" has a space.
			// An action typed "done" falls into neither group, but it still counts for
			// IN_PROGRESS.
			var done_request_actions = request_actions.Where(ra => ra.request_action_type == "DONE").ToArray();
			var drive_request_actions = request_actions.Where(ra => ra.request_action_type == "DRIVE").ToArray();

			// "NOT_OK"
			if (done_request_actions.Length > 0)
			{
				// NOT_OK needs every DONE action, or every DRIVE action, to be "NOT OK". A single
				// "OK" among them is enough to stop this rule for that group.
				if (done_request_actions.All(ra => ra.request_action_status == "NOT OK"))
					return RequestHeaderStatus.NOT_OK;
			}
			// DRIVE actions are checked for NOT_OK on their own. With three DRIVE actions all "NOT
			// OK" and no DONE actions, the result is NOT_OK.
			if (drive_request_actions.Length > 0)
			{
				if (drive_request_actions.All(ra => ra.request_action_status == "NOT OK"))
					return RequestHeaderStatus.NOT_OK;
			}

			// "OK"
			if (done_request_actions.Length > 0)
			{
				// OK looks only at DONE actions and needs all of them to be "OK". A mix of OK and
				// NOT OK across DONE actions skips this and falls through to IN_PROGRESS.
				if (done_request_actions.All(ra => ra.request_action_status == "OK"))
					return RequestHeaderStatus.OK;
			}

			// "IN_PROGRESS"
			if (request_actions.Count > 0)
			{
				// Any action with a status, of whatever type, counts as progress. An issue with no
				// actions at all, or only actions with empty statuses, stays NEW.
				if (request_actions.Any(va => !string.IsNullOrEmpty(va.request_action_status)))
					return RequestHeaderStatus.IN_PROGRESS;
			}

			// "NEW"
			return RequestHeaderStatus.NEW;
		}

		/// <summary>
		/// Awaits the base preload first, then sets the header status, the pending header name task
		/// and, when possible, the rendered list cell values on the item. The status and the
		/// rendered pairs are keyed by their type, and the name task by the key
		/// "GetHeaderNameAsync".
		/// </summary>
		protected override async Task _preloadAsync(Item item)
		{
			await base._preloadAsync(item);

			// Worked out synchronously, so the action query runs during preloading for every item.
			item.SetParam<RequestHeaderStatus>(this.GetHeaderStatus());
			// The header name is stored as a Task that has not been awaited, so the list cell can
			// await it later while preloading carries on.
			item.SetParam<Task<string>>("GetHeaderNameAsync", this.GetHeaderNameAsync());

			// Looked up again here, separately from the status lookup inside GetHeaderNameAsync.
			RequestStatusModel? status = this.GetRequestStatus();
			// List cell values are rendered only when the status has a type issue and a form.
			// Without both, the item gets no list cell parameter.
			if (status?.GetRequestListTypeIssue() != null)
			{
				RequestFormModel? form = status.GetRequestForm();
				if (form != null)
				{
					// Only the form datas marked for the list cell are rendered, as title and
					// value pairs.
					ImmutableArray<RequestFormDataModel> form_datas = form.GetFormDatasInListCell();
					// The rule executor is bound to the wrapper and this issue, so layout rules
					// run against this issue's values.
					item.SetParam<IReadOnlyList<(string title, string value)>>(
						await this.RenderInListCellAsync((IReadOnlyList<IFormData>)form_datas, new RequestItemLayoutFormRuleExecutor(this._wrapper, this)));
				}
			}
		}

		/// <summary>
		/// Worked example: a title rule that evaluates to an empty string, with
		/// request_status_title "Open", returns "Open". If both are empty, the translated
		/// "#unknown" is returned instead.
		/// </summary>
		public async Task<string> GetStatusTitleAsync(IWindowContext? window_context)
		{
			RequestStatusModel? status = this.GetRequestStatus();
			if (status != null)
			{
				RequestListTypeIssueModel? type_issue = status.GetRequestListTypeIssue();
				if (type_issue != null)
				{
					// The title rule is evaluated first. The fixed status title is used only when
					// the rule is missing or yields an empty string, and "#unknown" is the
					// fallback when there is no status or type issue, or both are empty.
					string? title_request_rule_code = status.request_status_title_request_rule_code;
					// A null or empty rule code skips evaluation entirely and goes straight to the
					// fixed title.
					if (!string.IsNullOrEmpty(title_request_rule_code))
					{
						// The context records the status row and its title rule column as the code
						// source, and the rule can read the variables issue, status and
						// type_issue.
						IExpressionContext context = ((IFormEntity)this).NewRuleContext(new ExpressionSource() {
							WindowContext = window_context,
							CodeTableName = status.Table?.TableName,
							CodeColumnName = "request_status_title_request_rule_code",
							CodeEntityId = status.id
						});
						context.SetVariable("issue", this);
						context.SetVariable("status", status);
						context.SetVariable("type_issue", type_issue);
						// The evaluated result is turned into a string by
						// ExpressionHelper.ToString before the empty check.
						string label = ExpressionHelper.ToString(await ExpressionInterpreter.EvaluateCodeAsync(context, title_request_rule_code));
						if (!string.IsNullOrEmpty(label))
							return label;
					}

					string? title = status.request_status_title;
					if (!string.IsNullOrEmpty(title))
						return title;
				}
			}

			// Passed through Translate like the other "#" keys in this class, so the shown text
			// comes from that lookup.
			return "#unknown".Translate();
		}

		/// <summary>
		/// The issue's text in lists: its header name and, when it has one, its title below.
		/// </summary>
		public async Task<string> GetTextAsync(IWindowContext? window_context)
		{
			// Header naming may await a label rule on the type issue.
			string header = await this.GetHeaderNameAsync();
			// Worked example: header "X 42" with title "Leak" gives "X 42", a newline, then
			// "Leak". An empty title gives just "X 42".
			return string.IsNullOrEmpty(this.request_issue_title) ? header : header + "\n" + this.request_issue_title;
		}

		public async Task<string> GetHeaderNameAsync()
		{
			// A missing status or a missing type issue both collapse to null here, and the code
			// then falls back to the uncustomized name.
			RequestListTypeIssueModel? type_issue = this.GetRequestStatus()?.GetRequestListTypeIssue();
			string? label;
			// A null label from the type issue falls back to the plain numbered title. An empty
			// string does not fall back; it is returned as it is.
			if (type_issue != null && (label = await type_issue.GetTextIssueLabelAsync(this)) != null)
				return label;
			return GetHeaderNameUncustomized();
		}

		/// <summary>
		/// Worked example: an id of 42, below the queue offset, gives the translated
		/// "#request_issue" text, a space, then 42.
		/// </summary>
		public string GetHeaderNameUncustomized()
		{
			// Ids at or above the queue offset belong to rows that have not yet come back from the
			// server, so they get a generic "new" label and no number.
			if (this.id >= ALVITIA.DatabaseSchema.Model.OFFSET_QUEUE_ID_TRANSLATE)
				return "#new request_issue".Translate();
			else
				return $"{"#request_issue".Translate()} {this.id}";
		}

		public ImmutableArray<RequestIssueModel> GetLinkedIssues()
		{
			// Group id 0 means the issue is in no group, so nothing is linked. Otherwise the
			// result is every issue in the same group except this one.
			if (this.request_issue_request_issue_group_id == 0)
				return ImmutableArray<RequestIssueModel>.Empty;

			// Queries the issue service on each call. Only the group id and this row id are
			// compared, and the row being asked about is excluded by id. For issues 1, 2 and 3 in
			// one group, issue 2 gets 1 and 3.
			var g = this._wrapper.Get<RequestIssueService>();
			return g.GetBy(li => li.request_issue_request_issue_group_id == this.request_issue_request_issue_group_id && li.id != this.id)
				.ToImmutableArray();
		}

		// Interface Member
		ImmutableArray<IFormEntity> IFormEntity.GetLinkedFormEntities()
		{
			// OfType keeps every element here because RequestIssueModel implements IFormEntity, so
			// the count matches GetLinkedIssues.
			return this.GetLinkedIssues().OfType<IFormEntity>().ToImmutableArray();
		}

		/// <summary>
		/// Counts field entries and special-name entries alike. It drops to 0 after OnSaving and
		/// after each data-row save in OnSavedAsync.
		/// </summary>
		public int GetChangedFieldCount()
		{
			return this._changed_fields.Count;
		}

		/// <summary>
		/// Returns the map as it is at this moment, and later marks replace the field with a new
		/// map.
		/// </summary>
		public ImmutableDictionary<string, object> GetChangedFields()
		{
			return this._changed_fields;
		}

		/// <summary>
		/// Does the same as IFormEntity.MarkFieldChanged, so both paths write into one map, and a
		/// change to one should be made to the other as well.
		/// </summary>
		public void MarkFieldChanged(IField field)
		{
			// A null field is ignored without a record or a log.
			if (field == null)
				return;
			// Changes are keyed by the field id as text, so marking the same field twice leaves
			// one entry that holds the latest field object.
			this._changed_fields =
				this._changed_fields.SetItem(field.field_id.ToString() ?? string.Empty, field);
		}

		/// <summary>
		/// Matches IFormEntity.MarkSpecialFieldChanged. A special name equal to a field id's text
		/// shares that field's key, and the later mark wins.
		/// </summary>
		public void MarkFieldChanged(string name)
		{
			// Special changes are keyed by the name itself and use the name as the value too, so
			// they count toward GetChangedFieldCount just like form fields.
			this._changed_fields =
				this._changed_fields.SetItem(name, name);
		}

		/// <summary>
		/// Editable only when a status is found and its flag is exactly 1. A flag of 0, 2 or any
		/// other number gives false.
		/// </summary>
		public bool IsActionsEditable()
		{
			RequestStatusModel? status = this.GetRequestStatus();
			if (status == null)
				return false;
			return status.request_status_is_actions_editable == 1u;
		}

		public void ClearCache()
		{
			// The next access reloads the rows from the service, which drops any unsaved rows that
			// are held only in the cache.
			this._issue_datas = null;
		}

		private List<RequestIssueDataModel> _ensureCache()
		{
			// The extra field rows are loaded once and then kept until ClearCache is called. New
			// rows added by SetVirtualField exist only in this list until OnSavedAsync saves them.
			_issue_datas ??= this._wrapper.Get<RequestIssueDataService>().GetBy(tid => tid.request_issue_data_request_issue_id == id).ToList();
			return _issue_datas;
		}

		public override void OnSaving()
		{
			// Pending field changes are dropped before the save runs, so whatever is saved from
			// here on counts as the new baseline.
			this._changed_fields = this._changed_fields.Clear();

			// The status is looked up after the change map is cleared, so the map is empty even
			// when there is no status.
			var s = GetRequestStatus();
			// Without a resolvable status there is no name to build from, so no timestamps are
			// stamped on this save.
			if (s == null)
				return;
			// Each status stamps up to four time columns, named by lower-casing the status type
			// and name and turning "-" into "_"; a type "IN-PROGRESS" writes
			// request_issue_time_in_progress and request_date_in_progress. Which of these names
			// map to real columns is up to SetPropertyValue.
			SetPropertyValue<UnixTimestamp>($"request_issue_time_" + s.request_status_type.Replace("-", "_").ToLower(), UnixTimestamp.Now);
			// Worked example: status type "CLOSED" and name "Done-Ok" set
			// request_issue_time_closed, request_issue_time_done_ok, request_date_closed and
			// request_date_done_ok. Each of the four calls reads its own UnixTimestamp.Now.
			SetPropertyValue<UnixTimestamp>($"request_issue_time_" + s.request_status_name.Replace("-", "_").ToLower(), UnixTimestamp.Now);
			SetPropertyValue<UnixTimestamp>($"request_date_" + s.request_status_type.Replace("-", "_").ToLower(), UnixTimestamp.Now);
			SetPropertyValue<UnixTimestamp>($"request_date_" + s.request_status_name.Replace("-", "_").ToLower(), UnixTimestamp.Now);
		}

		public override async Task OnSavedAsync()
		{
			// The base save hook runs to completion before any data row is touched.
			await base.OnSavedAsync();

			// Extra field rows are saved only after the issue itself has saved, because a new
			// issue gets its final id from that save, and every row has to point at that id.
			var tds = this._ensureCache();
			// Walks the cached list, which includes new rows added by SetVirtualField that are not
			// yet stored.
			foreach (RequestIssueDataModel td in tds)
			{
				// A row is saved when it was edited, or when it still carries an older id, such as
				// a queue id from before the first save. Rows that are unchanged and already point
				// here are left alone.
				if (td.IsDirty || td.request_issue_data_request_issue_id != this.id)
				{
					// The issue id is written before SaveAsync, so the saved row points at this
					// issue's current id.
					td.request_issue_data_request_issue_id = this.id;
					await td.SaveAsync();

					// Saving a row also clears the change list again, so edits marked while the
					// earlier awaits ran are dropped as well.
					this._changed_fields = this._changed_fields.Clear();
				}
			}
		}

		// Interface Member
		RowIdentifier IFormEntity.shop_id => this.request_issue_shop_id;

		// Interface Member
		RowIdentifier IFormEntity.status_id => this.request_issue_request_status_id;

		// Interface Member
		void IFormEntity.EnsureCache()
		{
			// Forces the data rows to load into the cache and discards the returned list.
			this._ensureCache();
		}

		// Interface Member
		IField? IFormEntity.SearchField(string field_name)
		{
			// A null or empty name returns null before the field service is queried.
			if (string.IsNullOrEmpty(field_name))
				return null;

			// Every "request_issue_" in the name is removed, not just a leading one, before the
			// name is looked up among the request fields.
			field_name = field_name.Replace("request_issue_", "");
			// Worked example: "request_issue_request_issue_group_id" loses both copies of the
			// prefix and is looked up as "group_id". The lookup uses the service's cached rows and
			// the exact field name.
			return this._wrapper.Get<RequestFieldService>().CachedData.GetRow(f => f.request_field_name == field_name);
		}

		// Interface Member
		Column? IFormEntity.GetColumn(IField field)
		{
			// The exact property name is tried first, then the same name with "request_issue_" in
			// front, so a field can be named with or without that prefix.
			Column? column = this.Table.Columns.Values.FirstOrDefault(m => m.PropertyName == field.field_name);
			// Worked example: a field named "title" matches no property directly, then
			// "request_issue_title" matches the title column.
			if (column == null)
			{
				// An alternative based on the fact that the accompanying database columns are always prefixed with 'request_issue_'.
				string alternative_name = $"request_issue_{field.field_name}";
				column = this.Table.Columns.Values.FirstOrDefault(m => m.PropertyName == alternative_name);
			}
			// Null when neither name matches a column.
			return column;
		}

		bool IFormEntity.GetVirtualField(IField? field, out string value)
		{
			// Only a null field reports failure. A field that has no stored row still returns
			// true, with an empty value.
			if (field == null)
			{
				value = string.Empty;
				return false;
			}

			List<RequestIssueDataModel> rds = this._ensureCache();
			// Rows are matched by field id, and if several rows share an id, the first in the list
			// wins.
			RequestIssueDataModel? tid = rds.FirstOrDefault(tid => tid.request_issue_data_request_field_id == field.field_id);
			if (tid != null)
			{
				value = tid.request_issue_data_value ?? string.Empty;
				return true;
			}
			else
			{
				value = string.Empty;
				return true;
			}
		}

		void IFormEntity.SetVirtualField(IField field, string value)
		{
			List<RequestIssueDataModel> rds = this._ensureCache();
			// Uses the same match as GetVirtualField, so a value set here is read back from the
			// cache before any save.
			RequestIssueDataModel? tid = rds.FirstOrDefault(tid => tid.request_issue_data_request_field_id == field.field_id);
			if (tid == null)
			{
				// A missing row is created on demand, tied to this issue's server. Its issue id is
				// filled in during OnSavedAsync, once this issue has a final id.
				tid = new RequestIssueDataModel(DatabaseSchema.TableInstance.Create(_wrapper, server_id)) { request_issue_data_request_field_id = field.field_id };
				// The new row is added to the shared cache list, and that is how OnSavedAsync
				// finds it.
				rds.Add(tid);
			}
		
			// A null value is stored as an empty string, so reads never see null.
			tid.request_issue_data_value = value ?? string.Empty;

			((IFormEntity)this).MarkFieldChanged(field);
		}

		/// <summary>
		/// Does the same as the public MarkFieldChanged(IField). Both write into the same change
		/// map.
		/// </summary>
		void IFormEntity.MarkFieldChanged(IField field)
		{
			if (field == null)
				return;
			this._changed_fields =
				this._changed_fields.SetItem(field.field_id.ToString() ?? string.Empty, field);
		}

		/// <summary>
		/// Special names are stored with the name as both key and value.
		/// </summary>
		void IFormEntity.MarkSpecialFieldChanged(string name)
		{
			this._changed_fields =
				this._changed_fields.SetItem(name, name);
		}

		// Interface Member
		void IFormEntity.TriggerSave()
		{
		}

		// Interface Member
		ImmutableArray<IFormFileModel> IFormEntity.GetFilesOfField(IField field)
		{
			// Files and comments are matched on this issue's id and on its server, because ids on
			// their own are not unique across servers.
			return this.Wrapper.Get<RequestFileService>().GetBy(tf => tf.request_file_request_issue_id == this.id && tf.server_id == this.server_id)
				.Where(tf => tf.request_file_request_field_id == field.field_id)
				.Select(tf => (IFormFileModel)tf)
				.ToImmutableArray();
		}

		// Interface Member
		ImmutableArray<IFormCommentModel> IFormEntity.GetCommentsOfField(IField field)
		{
			// Comments use the same filter as files: first this issue's id and server, then the
			// field id.
			return this.Wrapper.Get<RequestCommentService>().GetBy(tf => tf.request_comment_request_issue_id == this.id && tf.server_id == this.server_id)
				.Where(tf => tf.request_comment_request_field_id == field.field_id)
				.Select(tf => (IFormCommentModel)tf)
				.ToImmutableArray();
		}

		// Interface Member
		IFormFileModel IFormEntity.CreateFileOfField(IField field, IFileModel file)
		{
			// The file model is only built here; this method does not save it. The user id is the
			// current user's id for this issue's server, and the creation time is the moment of
			// the call.
			return new RequestFileModel(TableInstance.Create(this._wrapper, this.server_id)) {
				request_file_request_issue_id = id,
				request_file_request_field_id = field.field_id,
				request_file_user_id = _wrapper.AuthenticationDetails.CurrentUser.user_ids[() => server_id],
				request_file_time_created = UnixTimestamp.Now,
				request_file_file_guid = file.guid
			};
		}

		// Interface Member
		IFormCommentModel IFormEntity.CreateCommentOfField(IField field, string text)
		{
			// Built in the same way as CreateFileOfField, with the comment text instead of a file
			// guid. This method does not save it.
			return new RequestCommentModel(TableInstance.Create(this._wrapper, this.server_id)) {
				request_comment_request_issue_id = id,
				request_comment_request_field_id = field.field_id,
				request_comment_user_id = _wrapper.AuthenticationDetails.CurrentUser.user_ids[() => server_id],
				request_comment_time_created = UnixTimestamp.Now,
				request_comment_text = text
			};
		}

		// Interface Member
		void IFormEntity.OnFileSetValuesOfField(FileModel f, IField field)
		{
			// The base, group and first parameter are fixed strings, the same for every field of
			// every issue.
			f.file_base = "REQUEST";
			f.file_group = "REQUEST";
			f.file_param_1 = "PHOTO";
			f.file_param_2 = field.field_name;
			// The file is tagged with the request group, the field name and this issue's id, so it
			// can be traced back to the field it was attached to.
			f.file_param_3 = (long)id;
		}

		// Interface Member
		public IExpressionContext NewRuleContext(ExpressionSource caller)
		{
			// The caller's window context is cast with as, so a value that is not an
			// IWindowContext reaches the rule context as null.
			return new RequestRuleContext(this._wrapper, caller.WindowContext as IWindowContext, server_id, caller, this);
		}

		// Interface Member
		IReadOnlyDictionary<string, object> IFormEntity.GetShopAssetReferenceData()
		{
			// Shop assets are looked up by this issue's id under the key "request_issue_id".
			return new Dictionary<string, object?>() { ["request_issue_id"] = id }.ToImmutableDictionary();
		}

		// Interface Member
		IFormEntityStatus IFormEntity.GetStatus()
		{
			// Reads the status from the status service's cached data by this issue's server and
			// status id, and does not go through the relation used by GetRequestStatus.
			return this._wrapper.Get<RequestStatusService>().CachedData.GetById(server_id, request_issue_request_status_id);
		}

		/// <summary>
		/// Shared across all instances. Indexed lookups are limited to names that begin with
		/// "request_issue".
		/// </summary>
		private static ImmutableArray<string> _property_prefixes = new string[] { "request_issue"}.ToImmutableArray();
		/// <summary>
		/// Returns the shared static prefix array, so every issue reports the same single prefix.
		/// </summary>
		ImmutableArray<string> IIndexedObject.PropertyPrefixes => _property_prefixes;

		/// <summary>
		/// Worked example: "request_issue_title" is stripped to "title" and looked up among the
		/// request fields, not among the table columns. When TryGetString fails on a field that
		/// exists, false is returned without a log; only unknown names are logged.
		/// </summary>
		bool IIndexedObject.TryGetPropertyValue(int property_name_length, string property_name, [MaybeNullWhen(false)] out object out_value)
		{
			// Property names go through the same field search as form fields. A name that matches
			// no field is logged and reported as not found.
			IField? field = ((IFormEntity)this).SearchField(property_name);
			if (field != null)
			{
				if (this.TryGetString(field, out string? value))
				{
					out_value = value;
					return true;
				}
				else
				{
					out_value = null;
					return false;
				}
			}

			Log.Warning($"Field ({property_name}) could not be found.");
			out_value = null;
			return false;
		}

		// Interface Member
		bool IIndexedObject.SetPropertyValue(int property_name_length, string property_name, object? value)
		{
			// Uses the same field search as TryGetPropertyValue, so both directions resolve a name
			// to the same field.
			IField? field = ((IFormEntity)this).SearchField(property_name);
			if (field != null)
			{
				// Values are written as text, and a null value is written as an empty string.
				this.SetString(field, value?.ToString() ?? "");
				// Returns true once a field is found. For example, the value 5 is written as "5".
				return true;
			}

			// An unknown name is logged at warning level and nothing is written.
			Log.Warning($"Field ({property_name}) could not be found.");
			return false;
		}
	}

}
