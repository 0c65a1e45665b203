/*
 * Models one row of the operation table, with typed properties, links to its group and survey, a
 * progress test, a search label and a load step, and pairs it with OperationTable for the column
 * names and types. Properties read and write through the base class's value store, and string
 * properties turn a stored null into an empty string. Load calls base.Load first, then copies the
 * planned start and end into the app start and end while those are still null.
 */
using System;
using System.Linq;
using ALVITIA.AppFramework;
using ALVITIA.DatabaseSchema;
using ALVITIA.Standard;
using ALVITIA.Standard.Attributes;
using ALVITIA.Standard.JsonConverters;
using Newtonsoft.Json;
namespace ALVITIA.Models
{
	[Table("operation")]
	public sealed class OperationModel : Model<OperationTable>
	{
		/// <summary>
		/// Finished types are listed in both hyphen and underscore spellings, so either form counts
		/// as done.
		/// </summary>
		private static readonly string[] OPERATION_TYPES_DONE = new string[] { "SINGLE-DONE", "SINGLE-CANCELED", "SINGLE_DONE", "SINGLE_CANCELED" };

		public OperationModel(ModelParameters parameters) : base(parameters) { }
		private OperationModel() : base(new ModelParameters { Mode = ModelCreationMode.Default }) { }

		[JsonConstructor]
		private OperationModel([JsonProperty] ServerIdentifier server_id, [JsonProperty] RowIdentifier id) : base(new ModelParameters { Mode = ModelCreationMode.Unserialization, server_id = server_id, id = id }) { }

		public OperationGroupModel GetOperationGroup() => GetRelated<OperationGroupModel>(operation_group_id)?.FirstOrDefault();

		/// <summary>
		/// True only when the type is not a finished one and the status equals "PROGRESS" exactly,
		/// with an ordinal, case-sensitive comparison. Example: type "SINGLE_DONE" with status
		/// "PROGRESS" gives false, and an empty type with status "progress" also gives false.
		/// </summary>
		public bool IsProgress() => !OPERATION_TYPES_DONE.Contains(operation_type) && "PROGRESS" == operation_status;

		public FmsSurveyModel GetFmsSurvey() => GetRelated<FmsSurveyModel>(fms_survey_id)?.FirstOrDefault();

		/// <summary>
		/// Joins name, subtitle, type and both formatted planned times with an empty separator, so
		/// the parts run together; for example name "Install" and subtitle "North" begin the label
		/// as "InstallNorth". Null string fields add nothing because their getters return
		/// string.Empty.
		/// </summary>
		protected override string _getSearchLabel()
		{
			var separator = "";
			var values = new[] { operation_name, operation_subtitle, operation_type, operation_time_start.FormatLocal(), operation_time_end.FormatLocal() };
			return string.Join(separator, values);
		}

		public override void Load()
		{
			base.Load();
			// Runs after base.Load so the check sees the state base.Load leaves; each app time is
			// filled from the planned time only while it IsNull, so a value already set is kept.
			if (operation_app_time_start.IsNull()) operation_app_time_start = operation_time_start;
			if (operation_app_time_end.IsNull()) operation_app_time_end = operation_time_end;
		}

		[Column("fms_survey_id"), JsonProperty("fms_survey_id")]
		public RowIdentifier fms_survey_id { get => GetPropertyValue<RowIdentifier>(); set => SetPropertyValue(value); }

		/// <summary>
		/// Kept separate from operation_time_end; Load fills it from that field only when it is
		/// null.
		/// </summary>
		[Column("operation_app_time_end"), JsonProperty("operation_app_time_end"), JsonConverter(typeof(UnixTimestampWrittenOutConverter))]
		public UnixTimestamp operation_app_time_end { get => GetPropertyValue<UnixTimestamp>(); set => SetPropertyValue(value); }

		[Column("operation_app_time_start"), JsonProperty("operation_app_time_start"), Indexed, JsonConverter(typeof(UnixTimestampWrittenOutConverter))]
		public UnixTimestamp operation_app_time_start { get => GetPropertyValue<UnixTimestamp>(); set => SetPropertyValue(value); }

		[Column("operation_group_id"), JsonProperty("operation_group_id")]
		public RowIdentifier operation_group_id { get => GetPropertyValue<RowIdentifier>(); set => SetPropertyValue(value); }

		[Column("operation_name"), JsonProperty("operation_name")]
		public string operation_name { get => GetPropertyValue<string>() ?? string.Empty; set => SetPropertyValue(value); }

		[Column("operation_status"), JsonProperty("operation_status")]
		public string operation_status { get => GetPropertyValue<string>() ?? string.Empty; set => SetPropertyValue(value); }

		[Column("operation_subtitle"), JsonProperty("operation_subtitle")]
		public string operation_subtitle { get => GetPropertyValue<string>() ?? string.Empty; set => SetPropertyValue(value); }

		[Column("operation_team"), JsonProperty("operation_team")]
		public string operation_team { get => GetPropertyValue<string>() ?? string.Empty; set => SetPropertyValue(value); }

		[Column("operation_time_end"), JsonProperty("operation_time_end"), JsonConverter(typeof(UnixTimestampWrittenOutConverter))]
		public UnixTimestamp operation_time_end { get => GetPropertyValue<UnixTimestamp>(); set => SetPropertyValue(value); }

		[Column("operation_time_start"), JsonProperty("operation_time_start"), Indexed, JsonConverter(typeof(UnixTimestampWrittenOutConverter))]
		public UnixTimestamp operation_time_start { get => GetPropertyValue<UnixTimestamp>(); set => SetPropertyValue(value); }

		[Column("operation_type"), JsonProperty("operation_type")]
		public string operation_type { get => GetPropertyValue<string>() ?? string.Empty; set => SetPropertyValue(value); }

		/// <summary>
		/// Signed int written through IntConverter, unlike the uint fields elsewhere in the models.
		/// </summary>
		[Column("operation_worktime_planned"), JsonProperty("operation_worktime_planned"), JsonConverter(typeof(IntConverter))]
		public int operation_worktime_planned { get => GetPropertyValue<int>(); set => SetPropertyValue(value); }
	}

	/// <summary>
	/// Declares the column names and types of the operation table; the true flag is passed exactly
	/// for the two start times, the columns marked Indexed on OperationModel, so both places must
	/// change together.
	/// </summary>
	public sealed class OperationTable : Table
	{
		public OperationTable() : base("operation", typeof(OperationModel))
		{
			AddMapping("fms_survey_id", typeof(RowIdentifier));
			AddMapping("operation_app_time_end", typeof(UnixTimestamp));
			AddMapping("operation_app_time_start", typeof(UnixTimestamp), true);
			AddMapping("operation_group_id", typeof(RowIdentifier));
			AddMapping("operation_name", typeof(string));
			AddMapping("operation_status", typeof(string));
			AddMapping("operation_subtitle", typeof(string));
			AddMapping("operation_team", typeof(string));
			AddMapping("operation_time_end", typeof(UnixTimestamp));
			AddMapping("operation_time_start", typeof(UnixTimestamp), true);
			AddMapping("operation_type", typeof(string));
			AddMapping("operation_worktime_planned", typeof(int));
		}
	}
}
