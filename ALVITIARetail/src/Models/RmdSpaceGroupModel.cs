/*
 * Describes one cached row of the rmd_space_group table and ties it to RmdSpaceGroupTable through
 * the generic base. Each column property reads and writes its value through the base class's
 * property store, keyed by the property name. Division and division cluster objects are looked up
 * by ID through services fetched from Wrapper, using this row's server_id. The location name, or a
 * translated fallback when it is blank, serves as this model's display names.
 */
using System.Collections.Immutable;
using ALVITIA.AppFramework;
using ALVITIA.Barcode;
using ALVITIA.DatabaseSchema;
using ALVITIA.Forms;
using ALVITIA.Framework;
using ALVITIA.Standard;
using ALVITIA.Standard.Attributes;
using ALVITIA.Standard.HelperClasses;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace ALVITIA.Models {
	[Table("rmd_space_group")] // this is a table in the appcache DB of the app
	public sealed class RmdSpaceGroupModel : Model<RmdSpaceGroupTable> {
		/// <summary>
		/// Used when the caller supplies its own creation parameters; they go to the base
		/// unchanged.
		/// </summary>
		public RmdSpaceGroupModel(ModelParameters parameters) : base(parameters) { }

		/// <summary>
		/// Private parameterless path that always builds the model in NewEntry mode.
		/// </summary>
		private RmdSpaceGroupModel() : base(new ModelParameters { Mode = ModelCreationMode.NewEntry }) { }

		/// <summary>
		/// Newtonsoft uses this non-public constructor when deserializing, passing the JSON
		/// server_id and id so the object is created in ExistingModel mode rather than as a new
		/// entry.
		/// </summary>
		[JsonConstructor]
		RmdSpaceGroupModel([JsonProperty] ServerIdentifier server_id, [JsonProperty] RowIdentifier id) : base(new ModelParameters { Mode = ModelCreationMode.ExistingModel, server_id = server_id, id = id }) { }

		[Column( "rmd_space_group_division_cluster_id" ), JsonProperty( "rmd_space_group_division_cluster_id" )]
		public RowIdentifier rmd_space_group_division_cluster_id
		{
			// The store key comes from nameof, so it follows the property name rather than the
			// column string in the attribute above.
			get => this.GetPropertyValue<RowIdentifier>( nameof( rmd_space_group_division_cluster_id ) );
			set => this.SetPropertyValue( nameof( rmd_space_group_division_cluster_id ), value );
		}

		[Column( "rmd_space_group_division_id" ), JsonProperty( "rmd_space_group_division_id" )]
		public RowIdentifier rmd_space_group_division_id { get => this.GetPropertyValue<RowIdentifier>( nameof( rmd_space_group_division_id ) ); set => this.SetPropertyValue( nameof( rmd_space_group_division_id ), value ); }

		[Column("rmd_space_group_location_name"), JsonProperty("rmd_space_group_location_name")]
		public string rmd_space_group_location_name { get => this.GetPropertyValue<string>(nameof(rmd_space_group_location_name)) ?? string.Empty; set => this.SetPropertyValue(nameof(rmd_space_group_location_name), value); }

		[Column("rmd_space_group_name"), JsonProperty("rmd_space_group_name")]
		public string rmd_space_group_name { get => this.GetPropertyValue<string>(nameof(rmd_space_group_name)) ?? string.Empty; set => this.SetPropertyValue(nameof(rmd_space_group_name), value); }

		[Column("rmd_space_group_shop_department_id"), JsonProperty("rmd_space_group_shop_department_id")]
		public RowIdentifier rmd_space_group_shop_department_id { get => this.GetPropertyValue<RowIdentifier>(nameof(rmd_space_group_shop_department_id)); set => this.SetPropertyValue(nameof(rmd_space_group_shop_department_id), value); }

		[Column("rmd_space_group_shop_id"), JsonProperty("rmd_space_group_shop_id")]
		public RowIdentifier rmd_space_group_shop_id { get => this.GetPropertyValue<RowIdentifier>(nameof(rmd_space_group_shop_id)); set => this.SetPropertyValue(nameof(rmd_space_group_shop_id), value); }

		[Column("rmd_space_group_user_id"), JsonProperty("rmd_space_group_user_id")]
		public RowIdentifier rmd_space_group_user_id { get => this.GetPropertyValue<RowIdentifier>(nameof(rmd_space_group_user_id)); set => this.SetPropertyValue(nameof(rmd_space_group_user_id), value); }

		/// <summary>
		/// Resolves the division by rmd_space_group_division_id together with server_id, through
		/// ListDivisionService rather than the model's own relations.
		/// </summary>
		public Division GetDivision() {
			return Wrapper.Get<ListDivisionService>().Get( rmd_space_group_division_id, server_id );
		}

		/// <summary>
		/// Same lookup pattern as GetDivision, keyed by rmd_space_group_division_cluster_id and
		/// server_id.
		/// </summary>
		public DivisionCluster GetDivisionCluster() {
			return Wrapper.Get<ListDivisionClusterService>().Get( rmd_space_group_division_cluster_id, server_id );
		}

		/// <summary>
		/// Both save hooks are overridden as no-ops, so saving this model runs no extra logic here.
		/// </summary>
		public override void OnSaved() { }

		public override void OnSaving() { }

		/// <summary>
		/// The getter already maps null to an empty string, so IsNullOrWhiteSpace catches empty and
		/// blank names; for example "Hall A" is returned as is, while "   " yields the translation
		/// of "#unknown location".
		/// </summary>
		public string LocationGroupName => !string.IsNullOrWhiteSpace(this.rmd_space_group_location_name) ? this.rmd_space_group_location_name : "#unknown location".Translate();

		/// <summary>
		/// Both display names apply the same blank check and fallback as LocationGroupName, so all
		/// three return the same text.
		/// </summary>
		protected override string _getDisplayNameLong() => !string.IsNullOrWhiteSpace(this.rmd_space_group_location_name) ? this.rmd_space_group_location_name : "#unknown location".Translate();

		protected override string _getDisplayNameShort() => !string.IsNullOrWhiteSpace(this.rmd_space_group_location_name) ? this.rmd_space_group_location_name : "#unknown location".Translate();
	}
}
