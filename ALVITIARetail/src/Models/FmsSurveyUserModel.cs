/*
 * Maps one fms_survey_user row to typed properties and also exposes it through the
 * visibility-with-source-user interface. Load must run for the derived values to exist: after the
 * base load it copies the columns into the plain rule, order and importance properties and into
 * the source and target visibility values. It then builds an immutable name/value list of the
 * parameters and a joined string from the same list. ToString, GetParameterAsString and
 * GetParameters only return what the last Load cached. GetFmsSurvey follows fms_survey_id to the
 * related survey.
 */
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using ALVITIA.Framework;
using ALVITIA.DatabaseSchema;
using ALVITIA.Standard;
using ALVITIA.Standard.Attributes;
using Newtonsoft.Json;
using Properties = ALVITIA.Standard.NameOf;

namespace ALVITIA.Models
{
	[Table("fms_survey_user")]
	public sealed class FmsSurveyUserModel : Model<FmsSurveyUserTable>, ALVITIA.Framework.IVisibilityModelWithSourceUser
	{
		#region Properties
		[Column("fms_survey_id")]
		[JsonProperty("fms_survey_id")]
		public RowIdentifier fms_survey_id
		{
			get => this.GetPropertyValue< RowIdentifier >(Properties.fms_survey_id);
			set => this.SetPropertyValue(Properties.fms_survey_id, value);
		}
		
		[Column("fms_survey_user_company")]
		[JsonProperty("fms_survey_user_company")]
		public string fms_survey_user_company
		{
			// A stored null reads back as an empty string, as for every string column here.
			get => this.GetPropertyValue< string >(Properties.fms_survey_user_company) ?? string.Empty;
			set => this.SetPropertyValue(Properties.fms_survey_user_company, value);
		}

		[Column("fms_survey_user_division")]
		[JsonProperty("fms_survey_user_division")]
		public string fms_survey_user_division
		{
			get => this.GetPropertyValue< string >(Properties.fms_survey_user_division) ?? string.Empty;
			set => this.SetPropertyValue(Properties.fms_survey_user_division, value);
		}

		[Column("fms_survey_user_group")]
		[JsonProperty("fms_survey_user_group")]
		public string fms_survey_user_group
		{
			get => this.GetPropertyValue< string >(Properties.fms_survey_user_group) ?? string.Empty;
			set => this.SetPropertyValue(Properties.fms_survey_user_group, value);
		}

		/// <summary>
		/// Unsigned 32-bit, read and written in JSON through UnsignedIntConverter. Load widens it
		/// into the long importance property, which can always hold it because every uint fits in a
		/// long, e.g. 4294967295 stays 4294967295.
		/// </summary>
		[Column("fms_survey_user_importance")]
		[JsonProperty("fms_survey_user_importance")]
		[JsonConverter(typeof(ALVITIA.Standard.JsonConverters.UnsignedIntConverter))]
		public System.UInt32 fms_survey_user_importance
		{
			get => this.GetPropertyValue< uint >(Properties.fms_survey_user_importance);
			set => this.SetPropertyValue(Properties.fms_survey_user_importance, value);
		}

		[Column("fms_survey_user_name")]
		[JsonProperty("fms_survey_user_name")]
		public string fms_survey_user_name
		{
			get => this.GetPropertyValue< string >(Properties.fms_survey_user_name) ?? string.Empty;
			set => this.SetPropertyValue(Properties.fms_survey_user_name, value);
		}

		[Column("fms_survey_user_order")]
		[JsonProperty("fms_survey_user_order")]
		[JsonConverter(typeof(ALVITIA.Standard.JsonConverters.UnsignedIntConverter))]
		public System.UInt32 fms_survey_user_order
		{
			get => this.GetPropertyValue< uint >(Properties.fms_survey_user_order);
			set => this.SetPropertyValue(Properties.fms_survey_user_order, value);
		}

		[Column("fms_survey_user_role")]
		[JsonProperty("fms_survey_user_role")]
		public string fms_survey_user_role
		{
			get => this.GetPropertyValue< string >(Properties.fms_survey_user_role) ?? string.Empty;
			set => this.SetPropertyValue(Properties.fms_survey_user_role, value);
		}

		[Column("fms_survey_user_rule")]
		[JsonProperty("fms_survey_user_rule")]
		public string fms_survey_user_rule
		{
			get => this.GetPropertyValue< string >(Properties.fms_survey_user_rule) ?? string.Empty;
			set => this.SetPropertyValue(Properties.fms_survey_user_rule, value);
		}

		[Column("fms_survey_user_subdivision")]
		[JsonProperty("fms_survey_user_subdivision")]
		public string fms_survey_user_subdivision
		{
			get => this.GetPropertyValue< string >(Properties.fms_survey_user_subdivision) ?? string.Empty;
			set => this.SetPropertyValue(Properties.fms_survey_user_subdivision, value);
		}
		#endregion Properties

		/// <summary>
		/// These three carry no Column or JsonProperty attributes and are set only in Load, from
		/// the rule, order and importance columns.
		/// </summary>
		public string rule { get; set; }
		public long order { get; set; }
		public long importance { get; set; }

		#region IVisibilityModelWithSourceUser
		/// <summary>
		/// Interface values filled by Load from the user columns. The group column has no
		/// counterpart here and appears only in the parameter list.
		/// </summary>
		public VisibilityValue source_user_company { get; set; }
		public VisibilityValue source_user_role { get; set; }
		public VisibilityValue source_user_name { get; set; }
		public VisibilityValue source_division_id { get; set; }
		public VisibilityValue source_division_cluster_id { get; set; }
		public VisibilityValue source_division_sub_id { get; set; }
		public VisibilityValue target_fms_survey_id { get; set; }
		#endregion IVisibilityModelWithSourceUser

		/// <summary>
		/// Before Load the cached string is null, which concatenation treats as empty, so the
		/// result is only the prefix and the closing bracket.
		/// </summary>
		public override string ToString()
		{
			return "[ShopVisibilityModel: " + GetParameterAsString() + "]";
		}

		public string GetParameterAsString()
		{
			return _parametersAsString;
		}

		public System.Collections.Immutable.ImmutableArray<(string name, string value)> GetParameters()
		{
			return _parameters;
		}

		/// <summary>
		/// Holds a default, uninitialised ImmutableArray until Load assigns it; most operations on
		/// a default ImmutableArray, such as reading Length or enumerating, throw.
		/// </summary>
		System.Collections.Immutable.ImmutableArray<(string name, string value)> _parameters;
		string _parametersAsString;

		public override void Load()
		{
			base.Load();

			// The rule getter already turns null into empty, so rule is never null after Load.
			rule = fms_survey_user_rule ?? string.Empty;
			order = fms_survey_user_order;
			importance = fms_survey_user_importance;

			// The cluster source is always set to an empty string, whatever the row holds; this
			// row has no cluster column.
			source_division_cluster_id = string.Empty;
			// Division and subdivision pass through NullIfZero before becoming visibility values,
			// while company, role and name are assigned as read.
			source_division_id = fms_survey_user_division?.NullIfZero();
			source_division_sub_id =  fms_survey_user_subdivision?.NullIfZero();
			source_user_company = fms_survey_user_company;
			source_user_role = fms_survey_user_role;
			source_user_name = fms_survey_user_name;
			// The survey id is stored in its string form as the target value.
			target_fms_survey_id = this.fms_survey_id.ToString();

			// These five entries are always present, in this order, even when rule is empty or
			// order and importance are 0. The optional user fields follow only when non-empty.
			var parameters = new List<(string name, string value)>
			{
				( "id", this.id.ToString() ),
				( "rule", this.fms_survey_user_rule ),
				( "order", this.fms_survey_user_order.ToString() ),
				( "importance", this.fms_survey_user_importance.ToString() ),
				( "fms_survey_id", this.fms_survey_id.ToString() )
			};

			// Optional fields are appended in a fixed order: company, role, group, division,
			// subdivision, name. Example: role "Admin" and division "D1", with the rest empty,
			// give seven entries: the five fixed ones, then user_role, then user_division.
			if (!string.IsNullOrEmpty(this.fms_survey_user_company))
			{
				parameters.Add(("user_company", this.fms_survey_user_company));
			}
			if (!string.IsNullOrEmpty(this.fms_survey_user_role))
			{
				parameters.Add(("user_role", this.fms_survey_user_role));
			}

			if (!string.IsNullOrEmpty(this.fms_survey_user_group))
			{
				parameters.Add(("user_group", this.fms_survey_user_group));
			}
			if (!string.IsNullOrEmpty(this.fms_survey_user_division))
			{
				parameters.Add(("user_division", this.fms_survey_user_division));
			}
			if (!string.IsNullOrEmpty(this.fms_survey_user_subdivision))
			{
				parameters.Add(("user_subdivision", this.fms_survey_user_subdivision));
			}
			if (!string.IsNullOrEmpty(this.fms_survey_user_name))
			{
				parameters.Add(("user_name", this.fms_survey_user_name));
			}

			// Both forms come from the same list, so the array and the string name the same
			// entries in the same order; the string uses a ", " separator through the Join
			// extension.
			_parameters = parameters.ToImmutableArray();
			_parametersAsString = parameters.Join(", ");
		}

		public FmsSurveyUserModel(ModelParameters parameters)
			: base(parameters)
		{
		}

		/// <summary>
		/// Private; starts the model in Create mode with no server or row id.
		/// </summary>
		FmsSurveyUserModel()
			: base(new ModelParameters { Mode = ModelCreationMode.Create })
		{
		}

		/// <summary>
		/// JSON deserialisation enters here in Load mode with only server_id and id. Json.NET then
		/// fills the columns through the JsonProperty setters, but the derived values stay empty
		/// until Load runs.
		/// </summary>
		[JsonConstructor]
		private FmsSurveyUserModel(
			[JsonProperty] ServerIdentifier server_id,
			[JsonProperty] RowIdentifier id)
			: base(new ModelParameters { Mode = ModelCreationMode.Load, server_id = server_id, id = id })
		{
		}

		/// <summary>
		/// Takes the first survey related through fms_survey_id, or null when the lookup returns
		/// null or nothing.
		/// </summary>
		public FmsSurveyModel GetFmsSurvey()
		{
			System.Collections.Generic.IReadOnlyList<FmsSurveyModel> items = this.GetRelated<FmsSurveyModel>(fms_survey_id);

			return items?.FirstOrDefault();
		}
	}
}
