/*
 * Maps one row of the fms_survey_shop table onto typed properties whose getters and setters go
 * through the base model's property store, keyed by the shared NameOf names. Load runs the base
 * load first and then builds a text summary from the survey link and whichever shop fields are
 * non-empty. ToString and GetDescription only hand back that cached text, so it shows the values
 * as of the last Load. GetFmsSurvey follows fms_survey_id to the related survey model.
 */
using System.Collections.Generic;
using System.Linq;
using ALVITIA.DatabaseSchema;
using ALVITIA.Standard;
using ALVITIA.Standard.Attributes;
using Newtonsoft.Json;
using Properties = ALVITIA.Standard.NameOf;

namespace ALVITIA.Models
{
	[Table("fms_survey_shop")]
	public sealed class FmsSurveyShopModel : Model<FmsSurveyShopTable>
	{
		#region Properties
		/// <summary>
		/// Link to the owning survey row; GetFmsSurvey resolves it and Load writes it into the
		/// description.
		/// </summary>
		[Column("fms_survey_id")]
		[JsonProperty("fms_survey_id")]
		public RowIdentifier fms_survey_id
		{
			get => this.GetPropertyValue< RowIdentifier >(Properties.fms_survey_id);
			set => this.SetPropertyValue(Properties.fms_survey_id, value);
		}
		
		[Column("fms_survey_shop_account_id")]
		[JsonProperty("fms_survey_shop_account_id")]
		public string fms_survey_shop_account_id
		{
			// A stored null is read back as an empty string, as for every string property here, so
			// the IsNullOrEmpty checks in Load in effect test only for empty.
			get => this.GetPropertyValue< string >(Properties.fms_survey_shop_account_id) ?? string.Empty;
			set => this.SetPropertyValue(Properties.fms_survey_shop_account_id, value);
		}

		[Column("fms_survey_shop_channel")]
		[JsonProperty("fms_survey_shop_channel")]
		public string fms_survey_shop_channel
		{
			get => this.GetPropertyValue< string >(Properties.fms_survey_shop_channel) ?? string.Empty;
			set => this.SetPropertyValue(Properties.fms_survey_shop_channel, value);
		}

		[Column("fms_survey_shop_channel_cluster")]
		[JsonProperty("fms_survey_shop_channel_cluster")]
		public string fms_survey_shop_channel_cluster
		{
			get => this.GetPropertyValue< string >(Properties.fms_survey_shop_channel_cluster) ?? string.Empty;
			set => this.SetPropertyValue(Properties.fms_survey_shop_channel_cluster, value);
		}

		[Column("fms_survey_shop_detail_channel")]
		[JsonProperty("fms_survey_shop_detail_channel")]
		public string fms_survey_shop_detail_channel
		{
			get => this.GetPropertyValue< string >(Properties.fms_survey_shop_detail_channel) ?? string.Empty;
			set => this.SetPropertyValue(Properties.fms_survey_shop_detail_channel, value);
		}

		[Column("fms_survey_shop_division")]
		[JsonProperty("fms_survey_shop_division")]
		public string fms_survey_shop_division
		{
			get => this.GetPropertyValue< string >(Properties.fms_survey_shop_division) ?? string.Empty;
			set => this.SetPropertyValue(Properties.fms_survey_shop_division, value);
		}

		[Column("fms_survey_shop_ext_id1")]
		[JsonProperty("fms_survey_shop_ext_id1")]
		public string fms_survey_shop_ext_id1
		{
			get => this.GetPropertyValue< string >(Properties.fms_survey_shop_ext_id1) ?? string.Empty;
			set => this.SetPropertyValue(Properties.fms_survey_shop_ext_id1, value);
		}

		/// <summary>
		/// Unsigned 32-bit, so values run from 0 to 4294967295; JSON reading and writing go through
		/// UnsignedIntConverter, as for the order column below.
		/// </summary>
		[Column("fms_survey_shop_importance")]
		[JsonProperty("fms_survey_shop_importance")]
		[JsonConverter(typeof(ALVITIA.Standard.JsonConverters.UnsignedIntConverter))]
		public System.UInt32 fms_survey_shop_importance
		{
			get => this.GetPropertyValue< uint >(Properties.fms_survey_shop_importance);
			set => this.SetPropertyValue(Properties.fms_survey_shop_importance, value);
		}

		[Column("fms_survey_shop_order")]
		[JsonProperty("fms_survey_shop_order")]
		[JsonConverter(typeof(ALVITIA.Standard.JsonConverters.UnsignedIntConverter))]
		public System.UInt32 fms_survey_shop_order
		{
			get => this.GetPropertyValue< uint >(Properties.fms_survey_shop_order);
			set => this.SetPropertyValue(Properties.fms_survey_shop_order, value);
		}

		[Column("fms_survey_shop_paceline_id")]
		[JsonProperty("fms_survey_shop_paceline_id")]
		public string fms_survey_shop_paceline_id
		{
			get => this.GetPropertyValue< string >(Properties.fms_survey_shop_paceline_id) ?? string.Empty;
			set => this.SetPropertyValue(Properties.fms_survey_shop_paceline_id, value);
		}

		[Column("fms_survey_shop_rule")]
		[JsonProperty("fms_survey_shop_rule")]
		public string fms_survey_shop_rule
		{
			get => this.GetPropertyValue< string >(Properties.fms_survey_shop_rule) ?? string.Empty;
			set => this.SetPropertyValue(Properties.fms_survey_shop_rule, value);
		}
		#endregion Properties

		/// <summary>
		/// Null until Load runs. ToString and GetDescription read it without rebuilding it, so
		/// property changes made after Load are not reflected until the next Load.
		/// </summary>
		string _description = null;
		public override string ToString()
		{
			// The rule is added here because Load leaves it out of the description. Before Load,
			// concatenation treats the null description as empty, giving only "rule = ..., ".
			return "rule = " + fms_survey_shop_rule + ", " + _description;
		}

		public string GetDescription()
		{
			// Returns null if Load has not run yet.
			return _description;
		}

		public override void Load()
		{
			base.Load();

			// The row id and survey id are always included, even when unset, so every description
			// names its row. The optional fields follow in this fixed order, which differs from
			// the property order above.
			List<string> descriptionEntries = new List<string> { $"fms_survey_shop_id = {this.id}", $"fms_survey_id = {fms_survey_id}" };

			// Example: channel "Retail" and division "North", all else empty, add shop_channel =
			// Retail and then shop_division = North after the two ids; the detail channel,
			// cluster, account, ext id and paceline checks add nothing.
			if (!string.IsNullOrEmpty(fms_survey_shop_channel))
			{
				descriptionEntries.Add("shop_channel = " + fms_survey_shop_channel);
			}
			if (!string.IsNullOrEmpty(fms_survey_shop_detail_channel))
			{
				descriptionEntries.Add("shop_detail_channel = " + fms_survey_shop_detail_channel);
			}
			if (!string.IsNullOrEmpty(fms_survey_shop_channel_cluster))
			{
				descriptionEntries.Add("shop_channel_cluster = " + fms_survey_shop_channel_cluster);
			}
			if (!string.IsNullOrEmpty(fms_survey_shop_account_id))
			{
				descriptionEntries.Add("shop_account_id = " + fms_survey_shop_account_id);
			}
			if (!string.IsNullOrEmpty(fms_survey_shop_division))
			{
				descriptionEntries.Add("shop_division = " + fms_survey_shop_division);
			}
			if (!string.IsNullOrEmpty(fms_survey_shop_ext_id1))
			{
				descriptionEntries.Add("shop_ext_id1 = " + fms_survey_shop_ext_id1);
			}
			if (!string.IsNullOrEmpty(fms_survey_shop_paceline_id))
			{
				descriptionEntries.Add("shop_paceline_id = " + fms_survey_shop_paceline_id);
			}

			// The entries are combined with a ", " separator through the Join extension on the
			// list.
			_description = descriptionEntries.Join(", ");
		}

		public FmsSurveyShopModel(ModelParameters parameters)
			: base(parameters)
		{
		}

		/// <summary>
		/// Private; starts the model in Create mode with no server or row id.
		/// </summary>
		FmsSurveyShopModel()
			: base(new ModelParameters { Mode = ModelCreationMode.Create })
		{
		}

		/// <summary>
		/// JSON deserialisation enters here. Only server_id and id come through the constructor, in
		/// Load mode; Json.NET then sets the column values through the JsonProperty setters.
		/// </summary>
		[JsonConstructor]
		private FmsSurveyShopModel(
			[JsonProperty] ServerIdentifier server_id,
			[JsonProperty] RowIdentifier id)
			: base(new ModelParameters { Mode = ModelCreationMode.Load, server_id = server_id, id = id })
		{
		}

		/// <summary>
		/// Looks up related surveys by fms_survey_id and takes the first. A null or empty result
		/// gives null, so callers must handle a missing survey.
		/// </summary>
		public FmsSurveyModel GetFmsSurvey()
		{
			System.Collections.Generic.IReadOnlyList<FmsSurveyModel> items = this.GetRelated<FmsSurveyModel>(fms_survey_id);

			return items?.FirstOrDefault();
		}
	}
}
