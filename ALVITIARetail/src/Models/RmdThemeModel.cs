/*
 * Describes one cached row of the rmd_theme table, linked to RmdThemeTable through the generic
 * base. Its column properties read and write through the base class's property store by property
 * name. GetListDivision, GetListDivisionCluster and GetUser each call GetRelated with one of the
 * row's RowIdentifier columns and return the first match, so the matching ID property has to be
 * set before they can find anything. One date column is written to JSON through a dedicated
 * converter.
 */
using System.Collections.Generic;
using System.Linq;
using ALVITIA.AppFramework;
using ALVITIA.Barcode;
using ALVITIA.DatabaseSchema;
using ALVITIA.Framework;
using ALVITIA.Network.Http;
using ALVITIA.Standard;
using ALVITIA.Standard.Attributes;
using ALVITIA.Standard.HelperClasses;
using ALVITIA.Standard.JsonConverters;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace ALVITIA.Models {
	[Table( "rmd_theme" )] // this is a table in the appcache DB of the app
	public sealed class RmdThemeModel : Model<RmdThemeTable> {
		/// <summary>
		/// Passes caller-built creation parameters to the base unchanged.
		/// </summary>
		public RmdThemeModel(ModelParameters parameters) : base(parameters) { }

		/// <summary>
		/// Private parameterless path that always builds the model in NewEntry mode.
		/// </summary>
		private RmdThemeModel() : base(new ModelParameters { Mode = ModelCreationMode.NewEntry }) { }

		/// <summary>
		/// Newtonsoft uses this non-public constructor when deserializing, creating the object in
		/// ExistingModel mode with the server_id and id read from JSON.
		/// </summary>
		[JsonConstructor]
		RmdThemeModel([JsonProperty] ServerIdentifier server_id, [JsonProperty] RowIdentifier id) : base(new ModelParameters { Mode = ModelCreationMode.ExistingModel, server_id = server_id, id = id }) { }

		public ListDivisionModel GetListDivision()
		{
			// Related rows are found through GetRelated using rmd_theme_division_id, unlike the
			// service lookups in RmdSpaceGroupModel.
			IReadOnlyList<ListDivisionModel> _listDiv = GetRelated<ListDivisionModel>( rmd_theme_division_id );

			// Returns null both when GetRelated gives null and when it gives an empty list; with
			// several matches only the first is kept.
			return _listDiv == null ? null : _listDiv.FirstOrDefault();
		}

		public ListDivisionClusterModel GetListDivisionCluster() {
			// Same first-match rule as GetListDivision, keyed by rmd_theme_division_cluster_id.
			IReadOnlyList<ListDivisionClusterModel> _listDivCluster = GetRelated<ListDivisionClusterModel>( rmd_theme_division_cluster_id );

			return _listDivCluster == null ? null : _listDivCluster.FirstOrDefault();
		}

		public UserModel GetUser()
		{
			// Same first-match rule, keyed by rmd_theme_user_id; a missing user comes back as
			// null.
			IReadOnlyList<UserModel> _user = GetRelated<UserModel>( rmd_theme_user_id );

			return _user == null ? null : _user.FirstOrDefault();
		}

		[Column( "rmd_theme_division_cluster_id" ), JsonProperty( "rmd_theme_division_cluster_id" )]
		public RowIdentifier rmd_theme_division_cluster_id { get => this.GetPropertyValue<RowIdentifier>(nameof(rmd_theme_division_cluster_id)); set => this.SetPropertyValue(nameof(rmd_theme_division_cluster_id), value); }

		[Column("rmd_theme_division_id"), JsonProperty("rmd_theme_division_id")]
		public RowIdentifier rmd_theme_division_id { get => this.GetPropertyValue<RowIdentifier>(nameof(rmd_theme_division_id)); set => this.SetPropertyValue(nameof(rmd_theme_division_id), value); }

		[Column("rmd_theme_file_guid"), JsonProperty("rmd_theme_file_guid")]
		public string rmd_theme_file_guid { get => this.GetPropertyValue<string>(nameof(rmd_theme_file_guid)) ?? string.Empty; set => this.SetPropertyValue(nameof(rmd_theme_file_guid), value); }

		[Column("rmd_theme_group"), JsonProperty("rmd_theme_group")]
		public string rmd_theme_group { get => this.GetPropertyValue<string>(nameof(rmd_theme_group)) ?? string.Empty; set => this.SetPropertyValue(nameof(rmd_theme_group), value); }

		[Column("rmd_theme_group_sub"), JsonProperty("rmd_theme_group_sub")]
		public string rmd_theme_group_sub { get => this.GetPropertyValue<string>(nameof(rmd_theme_group_sub)) ?? string.Empty; set => this.SetPropertyValue(nameof(rmd_theme_group_sub), value); }

		/// <summary>
		/// Only this property has a JsonConverter, so its JSON form goes through
		/// UnixTimestampWrittenOutConverter instead of the default serialization of UnixTimestamp.
		/// </summary>
		[Column("rmd_theme_license_date_end"), JsonProperty("rmd_theme_license_date_end"), JsonConverter(typeof(UnixTimestampWrittenOutConverter))]
		public UnixTimestamp rmd_theme_license_date_end { get => this.GetPropertyValue<UnixTimestamp>(nameof(rmd_theme_license_date_end)); set => this.SetPropertyValue(nameof(rmd_theme_license_date_end), value); }

		[Column("rmd_theme_name"), JsonProperty("rmd_theme_name")]
		public string rmd_theme_name { get => this.GetPropertyValue<string>(nameof(rmd_theme_name)) ?? string.Empty; set => this.SetPropertyValue(nameof(rmd_theme_name), value); }

		[Column("rmd_theme_name_short"), JsonProperty("rmd_theme_name_short")]
		public string rmd_theme_name_short { get => this.GetPropertyValue<string>(nameof(rmd_theme_name_short)) ?? string.Empty; set => this.SetPropertyValue(nameof(rmd_theme_name_short), value); }

		[Column("rmd_theme_source"), JsonProperty("rmd_theme_source")]
		public string rmd_theme_source { get => this.GetPropertyValue<string>(nameof(rmd_theme_source)) ?? string.Empty; set => this.SetPropertyValue(nameof(rmd_theme_source), value); }

		[Column("rmd_theme_source_ref"), JsonProperty("rmd_theme_source_ref")]
		public string rmd_theme_source_ref { get => this.GetPropertyValue<string>(nameof(rmd_theme_source_ref)) ?? string.Empty; set => this.SetPropertyValue(nameof(rmd_theme_source_ref), value); }

		[Column("rmd_theme_tagging"), JsonProperty("rmd_theme_tagging")]
		public string rmd_theme_tagging { get => this.GetPropertyValue<string>(nameof(rmd_theme_tagging)) ?? string.Empty; set => this.SetPropertyValue(nameof(rmd_theme_tagging), value); }

		[Column("rmd_theme_user_id"), JsonProperty("rmd_theme_user_id")]
		public RowIdentifier rmd_theme_user_id { get => this.GetPropertyValue<RowIdentifier>(nameof(rmd_theme_user_id)); set => this.SetPropertyValue(nameof(rmd_theme_user_id), value); }
	}
}
