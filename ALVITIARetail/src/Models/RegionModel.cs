/*
 * Maps the region table to a model with a title, a department and a division id, which
 * GetListDivision resolves to its division model. RegionTable registers the same three columns;
 * only region_division_id is passed true, matching its [Indexed] attribute.
 */
using System;
using System.Linq;
using ALVITIA.DatabaseSchema;
using ALVITIA.Standard;
using ALVITIA.Standard.Attributes;
using ALVITIA.Standard.JsonConverters;
using Newtonsoft.Json;

namespace ALVITIA.Models
{
	[Table("region")]
	public sealed class RegionModel : Model<RegionTable>
	{
		#region Constructors

		public RegionModel(ModelParameters parameters)
			: base(parameters)
		{
		}

		private RegionModel()
			: base(new ModelParameters { Mode = ModelCreationMode.TemplateOnly })
		{
		}

		[JsonConstructor]
		private RegionModel([JsonProperty] ServerIdentifier server_id, [JsonProperty] RowIdentifier id)
			: base(new ModelParameters { Mode = ModelCreationMode.ServerTableRow, server_id = server_id, id = id })
		{
		}

		#endregion

		#region Related Models

		public ListDivisionModel GetListDivision()
		{
			// Returns the first division found for region_division_id, or null when there is none.
			return GetRelated<ListDivisionModel>(region_division_id)?.FirstOrDefault();
		}

		#endregion

		#region Columns

		[Column("region_department")]
		[JsonProperty("region_department")]
		public String region_department
		{
			// A null stored value reads back as an empty string; region_title below behaves the
			// same way.
			get { return GetPropertyValue<String>("region_department".GetPropertyNameHash()) ?? String.Empty; }
			set { SetPropertyValue("region_department".GetPropertyNameHash(), value); }
		}

		[Column("region_division_id")]
		[JsonProperty("region_division_id")]
		[Indexed]
		public RowIdentifier region_division_id
		{
			get { return GetPropertyValue<RowIdentifier>("region_division_id".GetPropertyNameHash()); }
			set { SetPropertyValue("region_division_id".GetPropertyNameHash(), value); }
		}

		[Column("region_title")]
		[JsonProperty("region_title")]
		public String region_title
		{
			get { return GetPropertyValue<String>("region_title".GetPropertyNameHash()) ?? String.Empty; }
			set { SetPropertyValue("region_title".GetPropertyNameHash(), value); }
		}

		#endregion
	}

	public sealed class RegionTable : ALVITIA.DatabaseSchema.Table
	{
		public RegionTable()
			: base("region", typeof(RegionModel))
		{
			this.AddMapping("region_department", typeof(String));
			this.AddMapping("region_division_id", typeof(RowIdentifier), true);
			this.AddMapping("region_title", typeof(String));
		}
	}
}
