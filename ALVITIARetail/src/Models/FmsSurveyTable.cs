/*
 * Defines the fms_survey table for FmsSurveyModel, with UseSharedData returning false. The
 * constructor registers seventeen columns in alphabetical order. Comment, data, name and type are
 * strings. The hide, interval, recurrence, restrict and status columns are uint. Start and end are
 * UnixTimestamp values. The division, label form, type survey and user columns are RowIdentifier
 * values.
 */
using System.Collections.Immutable;
using ALVITIA.Standard;
using ALVITIA.Standard.Attributes;
using ALVITIA.DatabaseSchema;
using Newtonsoft.Json;


namespace ALVITIA.Models
{
    // tbl_table = fms_survey

    public sealed partial class FmsSurveyTable : Table
    {
        public override bool UseSharedData => false;
        
        public FmsSurveyTable() : base("fms_survey", typeof(FmsSurveyModel))
        {
            this.AddMapping("division_id"/* <> */, typeof(RowIdentifier));
            this.AddMapping("fms_survey_comment"/* <> */, typeof(string));
            this.AddMapping("fms_survey_data_gzip_base64"/* <> */, typeof(string));
            this.AddMapping("fms_survey_hide_btn_save"/* <> */, typeof(uint));
            this.AddMapping("fms_survey_hide_btn_savesend"/* <> */, typeof(uint));
            this.AddMapping("fms_survey_interval"/* <> */, typeof(uint));
            this.AddMapping("fms_survey_label_form_id"/* <> */, typeof(RowIdentifier));
            this.AddMapping("fms_survey_name"/* <> */, typeof(string));
            this.AddMapping("fms_survey_recurrence"/* <> */, typeof(uint));
            this.AddMapping("fms_survey_restrict_shop"/* <> */, typeof(uint));
            this.AddMapping("fms_survey_restrict_user"/* <> */, typeof(uint));
            this.AddMapping("fms_survey_status"/* <> */, typeof(uint));
            // The end time is registered before the start time only because the list follows
            // alphabetical order.
            this.AddMapping("fms_survey_time_end"/* <> */, typeof(UnixTimestamp));
            this.AddMapping("fms_survey_time_start"/* <> */, typeof(UnixTimestamp));
            this.AddMapping("fms_survey_type"/* <> */, typeof(string));
            // fms_type_survey_id is the only flagged column. The other three RowIdentifier columns
            // are ordinary mappings.
            this.AddMapping("fms_type_survey_id"/* <*> */, typeof(RowIdentifier), true);
            this.AddMapping("user_id"/* <> */, typeof(RowIdentifier));
        }
    }
}
