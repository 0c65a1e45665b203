namespace ALVITIA.Models
{
    /// <summary>
    /// The names of the table and its columns, for the attributes and queries that name them.
    /// </summary>
    public sealed partial class FmsSurveyTable
    {
        public const string DivisionId = "division_id";
        public const string FmsSurveyComment = "fms_survey_comment";
        public const string FmsSurveyDataGzipBase64 = "fms_survey_data_gzip_base64";
        public const string FmsSurveyHideBtnSave = "fms_survey_hide_btn_save";
        public const string FmsSurveyHideBtnSavesend = "fms_survey_hide_btn_savesend";
        public const string FmsSurveyInterval = "fms_survey_interval";
        public const string FmsSurveyLabelFormId = "fms_survey_label_form_id";
        public const string FmsSurveyName = "fms_survey_name";
        public const string FmsSurveyRecurrence = "fms_survey_recurrence";
        public const string FmsSurveyRestrictShop = "fms_survey_restrict_shop";
        public const string FmsSurveyRestrictUser = "fms_survey_restrict_user";
        public const string FmsSurveyStatus = "fms_survey_status";
        public const string FmsSurveyTimeEnd = "fms_survey_time_end";
        public const string FmsSurveyTimeStart = "fms_survey_time_start";
        public const string FmsSurveyType = "fms_survey_type";
        public const string FmsTypeSurveyId = "fms_type_survey_id";
        public const string UserId = "user_id";
    }
}
