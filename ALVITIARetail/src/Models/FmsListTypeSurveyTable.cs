/*
 * Maps the fms_list_type_survey table to FmsListTypeSurveyModel, giving the base Table its name
 * and two string columns.
 */
using ALVITIA.DatabaseSchema;
using ALVITIA.Models;

namespace ALVITIA.Models
{
	public sealed class FmsListTypeSurveyTable : ALVITIA.DatabaseSchema.Table
	{
		public FmsListTypeSurveyTable() : base("fms_list_type_survey", typeof(FmsListTypeSurveyModel))
		{
			AddMapping("fms_type_survey_file_guid", typeof(string));
			AddMapping("fms_type_survey_title", typeof(string));
		}
	}
}
