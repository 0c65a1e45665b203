/*
 * Defines the fms_survey_action table for FmsSurveyActionModel and reports false for
 * UseSharedData. The constructor registers thirteen columns of mixed types: strings, uint values,
 * double coordinates, UnixTimestamp times and RowIdentifier ids.
 */
using System.Collections.Immutable;
using ALVITIA.Standard;
using ALVITIA.Standard.Attributes;
using ALVITIA.DatabaseSchema;
using Newtonsoft.Json;


namespace ALVITIA.Models
{
    // tbl_table = fms_survey_action

    public sealed class FmsSurveyActionTable : Table
    {
        public override bool UseSharedData => false;
        
        public FmsSurveyActionTable() : base("fms_survey_action", typeof(FmsSurveyActionModel))
        {
            this.AddMapping("fms_survey_action_check_comment"/* <> */, typeof(string));
            // The check time and the save time are the two UnixTimestamp columns in this table.
            this.AddMapping("fms_survey_action_check_datetime"/* <> */, typeof(UnixTimestamp));
            this.AddMapping("fms_survey_action_check_user_name"/* <> */, typeof(string));
            this.AddMapping("fms_survey_action_ctime_cw"/* <> */, typeof(uint));
            this.AddMapping("fms_survey_action_data"/* <> */, typeof(string));
            this.AddMapping("fms_survey_action_frontend"/* <> */, typeof(string));
            // Latitude and longitude are the only double columns in these tables.
            this.AddMapping("fms_survey_action_geo_lat"/* <> */, typeof(double));
            this.AddMapping("fms_survey_action_geo_lng"/* <> */, typeof(double));
            this.AddMapping("fms_survey_action_is_completed"/* <> */, typeof(uint));
            this.AddMapping("fms_survey_action_time_save"/* <> */, typeof(UnixTimestamp));
            // fms_survey_id and shop_id are the two flagged columns. user_id is also a
            // RowIdentifier but is registered without the flag.
            this.AddMapping("fms_survey_id"/* <*> */, typeof(RowIdentifier), true);
            this.AddMapping("shop_id"/* <*> */, typeof(RowIdentifier), true);
            this.AddMapping("user_id"/* <> */, typeof(RowIdentifier));
        }
    }
}
