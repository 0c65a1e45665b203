/*
 * Maps the fms_survey_user table to FmsSurveyUserModel, giving the base Table its name and model
 * type, then adding ten typed columns.
 */
using ALVITIA.DatabaseSchema;
using ALVITIA.Models;

namespace ALVITIA.Models
{
	public sealed class FmsSurveyUserTable : ALVITIA.DatabaseSchema.Table
	{
		public FmsSurveyUserTable() : base("fms_survey_user", typeof(FmsSurveyUserModel))
		{
			// fms_survey_id is a RowIdentifier, matching the column of the same name in
			// FmsSurveyShopTable.
			AddMapping("fms_survey_id", typeof(ALVITIA.Standard.RowIdentifier));
			AddMapping("fms_survey_user_company", typeof(string));
			AddMapping("fms_survey_user_division", typeof(string));
			AddMapping("fms_survey_user_group", typeof(string));
			// Importance and order are uint, as in the shop table.
			AddMapping("fms_survey_user_importance", typeof(uint));
			AddMapping("fms_survey_user_name", typeof(string));
			AddMapping("fms_survey_user_order", typeof(uint));
			AddMapping("fms_survey_user_role", typeof(string));
			AddMapping("fms_survey_user_rule", typeof(string));
			AddMapping("fms_survey_user_subdivision", typeof(string));
		}
	}
}
