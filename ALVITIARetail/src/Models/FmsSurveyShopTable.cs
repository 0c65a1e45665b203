/*
 * Maps the fms_survey_shop table to FmsSurveyShopModel, giving the base Table its name and model
 * type, then adding eleven typed columns.
 */
using ALVITIA.DatabaseSchema;
using ALVITIA.Models;

namespace ALVITIA.Models
{
	public sealed class FmsSurveyShopTable : ALVITIA.DatabaseSchema.Table
	{
		public FmsSurveyShopTable() : base("fms_survey_shop", typeof(FmsSurveyShopModel))
		{
			// The survey link is a RowIdentifier, while the shop's other id columns are plain
			// strings.
			AddMapping("fms_survey_id", typeof(ALVITIA.Standard.RowIdentifier));
			AddMapping("fms_survey_shop_account_id", typeof(string));
			AddMapping("fms_survey_shop_channel", typeof(string));
			AddMapping("fms_survey_shop_channel_cluster", typeof(string));
			AddMapping("fms_survey_shop_detail_channel", typeof(string));
			AddMapping("fms_survey_shop_division", typeof(string));
			AddMapping("fms_survey_shop_ext_id1", typeof(string));
			// Importance and order are uint, so neither column can hold a negative value.
			AddMapping("fms_survey_shop_importance", typeof(uint));
			AddMapping("fms_survey_shop_order", typeof(uint));
			AddMapping("fms_survey_shop_paceline_id", typeof(string));
			AddMapping("fms_survey_shop_rule", typeof(string));
		}
	}
}
