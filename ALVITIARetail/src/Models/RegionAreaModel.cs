/*
 * Maps the region_area table: three id columns, one of which resolves to its region through
 * GetRegion. RegionAreaTable registers the same columns, and every one of them is passed true,
 * matching the [Indexed] attribute on each model property.
 */
using System.Linq;
using ALVITIA.DatabaseSchema;
using ALVITIA.Standard;
using ALVITIA.Standard.Attributes;
using ALVITIA.Standard.JsonConverters;
using Newtonsoft.Json;

namespace ALVITIA.Models
{
	[Table("region_area")]
	public sealed class RegionAreaModel : Model<RegionAreaTable>
	{
		#region Constructors

		public RegionAreaModel(ModelParameters parameters)
			: base(parameters)
		{
		}

		private RegionAreaModel()
			: base(new ModelParameters { Mode = ModelCreationMode.TemplateOnly })
		{
		}

		/// <summary>
		/// Newtonsoft.Json builds the instance from server_id and id alone, then sets the remaining
		/// columns through their setters.
		/// </summary>
		[JsonConstructor]
		private RegionAreaModel([JsonProperty] ServerIdentifier server_id, [JsonProperty] RowIdentifier id)
			: base(new ModelParameters { Mode = ModelCreationMode.ServerTableRow, server_id = server_id, id = id })
		{
		}

		#endregion

		#region Related Models

		public RegionModel GetRegion()
		{
			// Returns null when region_area_region_id finds no region, or when GetRelated returns
			// null.
			return GetRelated<RegionModel>(region_area_region_id)?.FirstOrDefault();
		}

		#endregion

		#region Columns

		[Column("region_area_boss_user_id")]
		[JsonProperty("region_area_boss_user_id")]
		[Indexed]
		public RowIdentifier region_area_boss_user_id
		{
			get { return GetPropertyValue<RowIdentifier>("region_area_boss_user_id".GetPropertyNameHash()); }
			set { SetPropertyValue("region_area_boss_user_id".GetPropertyNameHash(), value); }
		}

		[Column("region_area_region_id")]
		[JsonProperty("region_area_region_id")]
		[Indexed]
		public RowIdentifier region_area_region_id
		{
			get { return GetPropertyValue<RowIdentifier>("region_area_region_id".GetPropertyNameHash()); }
			set { SetPropertyValue("region_area_region_id".GetPropertyNameHash(), value); }
		}

		[Column("region_area_user_id")]
		[JsonProperty("region_area_user_id")]
		[Indexed]
		public RowIdentifier region_area_user_id
		{
			get { return GetPropertyValue<RowIdentifier>("region_area_user_id".GetPropertyNameHash()); }
			set { SetPropertyValue("region_area_user_id".GetPropertyNameHash(), value); }
		}

		#endregion
	}

	public sealed class RegionAreaTable : ALVITIA.DatabaseSchema.Table
	{
		public RegionAreaTable()
			: base("region_area", typeof(RegionAreaModel))
		{
			this.AddMapping("region_area_boss_user_id", typeof(RowIdentifier), true);
			this.AddMapping("region_area_region_id", typeof(RowIdentifier), true);
			this.AddMapping("region_area_user_id", typeof(RowIdentifier), true);
		}
	}
}
