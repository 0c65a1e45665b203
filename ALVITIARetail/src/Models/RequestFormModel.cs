/*
 * Represents one request form, a row of request_form holding its title. It finds the form data
 * entries marked for the app list cell by filtering cached RequestFormDataService data.
 */
using ALVITIA.Standard;
using ALVITIA.Standard.Attributes;
using ALVITIA.DatabaseSchema;
using Newtonsoft.Json;
using ALVITIA.Retail;
using System.Collections.Immutable;
using ALVITIA.Framework;

namespace ALVITIA.Models
{
    [Table("request_form")]
    public sealed class RequestFormModel : Model<RequestFormTable>
    {
        public RequestFormModel(ModelParameters parameters) : base(parameters) { }

        /// <summary>
        /// Newtonsoft.Json uses this to rebuild a loaded model from server_id and id.
        /// </summary>
        [JsonConstructor]
        private RequestFormModel([JsonProperty] ServerIdentifier server_id, [JsonProperty] RowIdentifier id) : base(new ModelParameters
        {
            Mode = ModelCreationMode.Load,
            server_id = server_id,
            id = id
        })
        {

        }

        private RequestFormModel() : base(new ModelParameters { Mode = ModelCreationMode.Create }) { }

		#region properties

		[Column("request_form_title")]
		[JsonProperty("request_form_title")]
		public string request_form_title
		{
			get => GetPropertyValue<string>() ?? string.Empty;
			set => SetPropertyValue(value);
		}

        #endregion properties

        public ImmutableArray<RequestFormDataModel> GetFormDatasInListCell()
        {
            // A row matches only when its form id and server_id both equal this model's and its
            // show_in_app_listcell value is nonzero. The result is copied into an immutable array,
            // which may be empty.
            return _wrapper.Get<RequestFormDataService>().CachedData.GetBy(tfd =>
                tfd.request_form_data_request_form_id == this.id
                && tfd.server_id == this.server_id
                && tfd.request_form_data_show_in_app_listcell != 0).ToImmutableArray();
        }

    } // class RequestFormModel
}
