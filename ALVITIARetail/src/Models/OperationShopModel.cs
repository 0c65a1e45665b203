/*
 * Holds one operation_shop row. Its columns are read and written through keyed property values.
 * The linked operation and shop are looked up through the stored row identifiers, and the row's
 * actions come from ActionService and are held in a per-instance reference. The tour planner
 * helpers turn the planned users, the tour text or the forecast time into display strings. IsDone
 * combines the checkout time with the action statuses to decide whether the visit counts as
 * finished.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using ALVITIA.Attributes;
using ALVITIA.DatabaseSchema;
using ALVITIA.Framework;
using ALVITIA.Standard;
using ALVITIA.Standard.Attributes;
using ALVITIA.Standard.JsonConverters;
using ALVITIA.Retail;
using Newtonsoft.Json;

namespace ALVITIA.Models
{
	
	[Table("operation_shop")]
	public sealed partial class OperationShopModel : Model<OperationShopTable>
	{
		/// <summary>
		/// Set on the first GetActions call and reused on every later call; nothing in this class
		/// clears it.
		/// </summary>
		private Reference<IReadOnlyList<ActionModel>> _cached_actions;

		public OperationShopModel(ModelParameters parameters) : base(parameters) { }
		private OperationShopModel() : base(new ModelParameters { Mode = ModelCreationMode.TABLE_SCHEME_DEFAULTS }) { }
		/// <summary>
		/// Newtonsoft.Json calls this when deserializing: only server_id and id go through the
		/// constructor, in SERVER_OUTPUT mode, and the other columns are filled through their
		/// JsonProperty setters.
		/// </summary>
		[JsonConstructor]
		private OperationShopModel([JsonProperty] ServerIdentifier server_id, [JsonProperty] RowIdentifier id)
			: base(new ModelParameters
			{
				Mode = ModelCreationMode.SERVER_OUTPUT,
				server_id = server_id,
				id = id
			}) { }

		public OperationModel GetOperation()
		{
			// GetRelated may return null, and then this returns null; otherwise it returns the
			// first match, or null when the list is empty. GetShop works the same way.
			var operations = GetRelated<OperationModel>(this.operation_shop_operation_id);

			if (operations == null) return null;

			return operations.FirstOrDefault();
		}

		public ShopModel GetShop()
		{
			var shops = GetRelated<ShopModel>(this.operation_shop_shop_id);

			if (shops == null) return null;

			return shops.FirstOrDefault();
		}

		[Column("merchandiser_forecast")]
		[JsonProperty("merchandiser_forecast")]
		[JsonConverter(typeof(UnixTimestampWrittenOutConverter))]
		public UnixTimestamp merchandiser_forecast
		{
			get => this.GetPropertyValue<UnixTimestamp>(-869667767995409136);
			set => this.SetPropertyValue(-869667767995409136, value);
		}

		[Column("merchandiser_tour")]
		[JsonProperty("merchandiser_tour")]
		[Indexed]
		public string merchandiser_tour
		{
			// A stored null reads as an empty string, so callers can test it with
			// IsNullOrWhiteSpace without checking for null first.
			get => this.GetPropertyValue<string>(-123136171645068533) ?? string.Empty;
			set => this.SetPropertyValue(-123136171645068533, value);
		}

		[Column("operation_shop_attempt")]
		[JsonProperty("operation_shop_attempt")]
		[JsonConverter(typeof(IntConverter))]
		public int operation_shop_attempt
		{
			get => this.GetPropertyValue<int>(2293993428657154567);
			set => this.SetPropertyValue(2293993428657154567, value);
		}

		[Column("operation_shop_checkin_time")]
		[JsonProperty("operation_shop_checkin_time")]
		[JsonConverter(typeof(UnixTimestampWrittenOutConverter))]
		public UnixTimestamp operation_shop_checkin_time
		{
			get => this.GetPropertyValue<UnixTimestamp>(-2671815268683663770);
			set => this.SetPropertyValue(-2671815268683663770, value);
		}

		[Column("operation_shop_checkout_time")]
		[JsonProperty("operation_shop_checkout_time")]
		[JsonConverter(typeof(UnixTimestampWrittenOutConverter))]
		public UnixTimestamp operation_shop_checkout_time
		{
			get => this.GetPropertyValue<UnixTimestamp>(1722754946121128049);
			set => this.SetPropertyValue(1722754946121128049, value);
		}

		[Column("operation_shop_operation_id")]
		[JsonProperty("operation_shop_operation_id")]
		[Indexed]
		public RowIdentifier operation_shop_operation_id
		{
			get => this.GetPropertyValue<RowIdentifier>(5211966264922539535);
			set => this.SetPropertyValue(5211966264922539535, value);
		}

		[Column("operation_shop_shop_id")]
		[JsonProperty("operation_shop_shop_id")]
		[Indexed]
		public RowIdentifier operation_shop_shop_id
		{
			get => this.GetPropertyValue<RowIdentifier>(4443556086195509479);
			set => this.SetPropertyValue(4443556086195509479, value);
		}

		[Column("shop_ext_id1")]
		[JsonProperty("shop_ext_id1")]
		public string shop_ext_id1
		{
			get => this.GetPropertyValue<string>(-4744723475876941829) ?? string.Empty;
			set => this.SetPropertyValue(-4744723475876941829, value);
		}

		[Column("shop_geo_lat")]
		[JsonProperty("shop_geo_lat")]
		[JsonConverter(typeof(DoubleConverter))]
		public double shop_geo_lat
		{
			get => this.GetPropertyValue<double>(4889350912500384268);
			set => this.SetPropertyValue(4889350912500384268, value);
		}

		[Column("shop_geo_lng")]
		[JsonProperty("shop_geo_lng")]
		[JsonConverter(typeof(DoubleConverter))]
		public double shop_geo_lng
		{
			get => this.GetPropertyValue<double>(4679941766052049382);
			set => this.SetPropertyValue(4679941766052049382, value);
		}

		public override void Load()
		{
			base.Load();
		}

		[JsonIgnore]
		public long MerchandiserForecastPriority
		{
			// Gives an ascending sort key. A set forecast such as 1700000000 stays as it is, while
			// 0 or a negative value (no forecast) becomes long.MaxValue, so those rows sort last.
			get
			{
				var priority = merchandiser_forecast.UnixTimeSeconds;
				return priority <= 0 ? long.MaxValue : priority;
			}
		}

		public async Task<string> GetTourplannerTextUserAsync(string default_value = null)
		{
			var sb = new StringBuilder();
			var planned_users = GetUsers();

			// Planned users take priority over the tour text, and the tour text over the fallback.
			// Two users give "A, B", because the separator is empty only before the first name.
			if (planned_users.Count != 0)
			{
				var separator = "";

				foreach (var user in planned_users)
				{
					sb.Append(separator);
					sb.Append(user.Format(_wrapper, "", UserFormatType.LONG));
					separator = ", ";
				}
			}
			else if (!string.IsNullOrWhiteSpace(merchandiser_tour))
			{
				sb.Append('"');
				sb.Append(merchandiser_tour);
				sb.Append('"');
			}
			else
			{
				// A caller's default_value, even an empty string, replaces the translated
				// fallback; the fallback is used only when default_value is null.
				sb.Append(default_value ?? "#no tours planned".Translate());
			}

			return sb.ToString();
		}

		public string GetTourplannerTextDate()
		{
			var forecast = merchandiser_forecast;

			// An unset forecast yields an empty string instead of a formatted epoch date.
			if (forecast.UnixTimeSeconds <= 0) return string.Empty;

			var local_date = forecast.LocalDate;

			return local_date.FormatLocal();
		}

		public IReadOnlyList<ActionModel> GetActions()
		{
			if (_cached_actions == null)
			{
				// Selects the actions whose action_operation_shop_id equals this row's id, orders
				// them by id and freezes them into an immutable array.
				_cached_actions = Reference.Create<IReadOnlyList<ActionModel>>(w => w.Get<ActionService>()
					.GetBy(action => action.action_operation_shop_id == id)
					.OrderBy(a => a.id)
					.ToImmutableArray());
			}

			return _cached_actions.GetValue(_wrapper);
		}

		public bool IsDone()
		{
			// A checkout time settles the result at once, before any action is loaded.
			if (this.operation_shop_checkout_time.IsNotNull()) return true;

			var actions = GetActions();

			var evidence_action = actions.FirstOrDefault(a => a.action_type == "EVIDENCE");
			var drive_to_shop_actions = actions.Where(a => a.action_command?.Contains("Shop anfahren") ?? false).ToArray();

			// Only the first EVIDENCE action decides, even when there are others. Without one,
			// every action whose command contains "Shop anfahren" must be OK.
			if (evidence_action != null)
			{
				return evidence_action.action_status == "OK";
			}
			else if (drive_to_shop_actions.Length != 0)
			{
				return drive_to_shop_actions.All(a => a.action_status == "OK");
			}
			else
			{
				// Fallback: the visit is done when every action has a non-empty status, whatever
				// that status is. With no actions this compares 0 with 0 and returns true.
				return actions.Count(a => !string.IsNullOrEmpty(a.action_status)) == actions.Count();
			}
		}
	}
}
