/*
 * Represents a row of the fms_list_type_survey table as a model whose display names and icon come
 * from the survey title. The title and file guid columns are read and written through keyed
 * property storage, and a null value reads as an empty string. When the title is empty, both
 * display-name overrides fall back to a text built from the row id.
 */
using System.Collections.Immutable;
using ALVITIA.DatabaseSchema;
using ALVITIA.Forms;
using ALVITIA.Standard.Attributes;
using Newtonsoft.Json;

namespace ALVITIA.Models
{
    [Table("fms_list_type_survey")]
    public sealed class FmsListTypeSurveyModel
        : ALVITIA.DatabaseSchema.Model<FmsListTypeSurveyTable>
    {

        #region Overrides

        protected override string _getDisplayNameLong()
        {
            // With an empty title and an id whose text is 42, this returns "FMS Typ #42"; any
            // non-empty title is returned unchanged, and the short form below is identical.
            return string.IsNullOrEmpty(fms_type_survey_title) ? ("FMS Typ #" + id.ToString()) : fms_type_survey_title;
        }

        protected override string _getDisplayNameShort()
        {
            return string.IsNullOrEmpty(fms_type_survey_title) ? ("FMS Typ #" + id.ToString()) : fms_type_survey_title;
        }

        /// <summary>
        /// Recomputed on every access from the current title and excluded from JSON serialization.
        /// </summary>
        [JsonIgnore]
        public ImageResource Icon => _getImage(fms_type_survey_title);

        private ImageResource _getImage(string fms_type_survey_title)
        {
            var icon = AssetsSyvonex.IMAGE_MISSING;

            // Titles are matched exactly and case-sensitively, and several labels can share one
            // icon. Any other title, including an empty one, keeps IMAGE_MISSING.
            switch (fms_type_survey_title)
            {
                case "Ad-Hoc":
                case "HME-LEAD":
                    icon = AssetsSyvonex.ICON_FMS_SURVEY_FRAGEBOGEN;
                    break;

                case "FMS Standard":
                case "FMS-Standard":
                case "HME-VISIT":
                    icon = AssetsSyvonex.ICON_FMS_SURVEY_WERBEAKTION;
                    break;

                case "Focus Report":
                case "HME-REGISTRATION":
                    icon = AssetsSyvonex.ICON_FMS_SURVEY_VOC;
                    break;

                case "Training":
                    icon = AssetsSyvonex.ICON_FMS_SURVEY_TRAINING;
                    break;
            }

            return icon;
        }

        #endregion // Overrides

        // Server-created model.
        public FmsListTypeSurveyModel(ModelParameters parameters)
            : base(parameters)
        {}

        // Model that will be created locally.
        private FmsListTypeSurveyModel()
            : base(new ModelParameters
            {
                Mode = ModelCreationMode.ServerNew
            })
        { }

        /// <summary>
        /// Json.NET uses this to rebuild a ServerObject-mode model from the server_id and id found
        /// in the JSON.
        /// </summary>
        [JsonConstructor]
        private FmsListTypeSurveyModel([JsonProperty]ServerIdentifier server_id,
                                       [JsonProperty]RowIdentifier id)

                        : base(new ModelParameters
                               {
                                    Mode = ModelCreationMode.ServerObject,
                                    server_id = server_id,
                                    id = id
                               })
        { }

        [Column("fms_type_survey_file_guid")]
        [JsonProperty("fms_type_survey_file_guid")]
        public string fms_type_survey_file_guid
        {
            // The same numeric key is used in getter and setter, and a null value reads back as an
            // empty string.
            get => GetPropertyValue<string>(-2606034030533947864) ?? string.Empty;
            set => SetPropertyValue<string>(-2606034030533947864, value);
        }

        [Column("fms_type_survey_title")]
        [JsonProperty("fms_type_survey_title")]
        public string fms_type_survey_title
        {
            get => GetPropertyValue<string>(77167099569586113) ?? string.Empty;
            set => SetPropertyValue<string>(77167099569586113, value);
        }
    }
}
