using ALVITIA.Forms;
using ALVITIA.Models;

using Xamarin.Forms;

namespace ALVITIA.Framework
{
	/// <summary>
	/// Page that fills in one survey: a new action when none is given, or the given one for
	/// editing. The page forwards navigation and back-button events to its survey control.
	/// </summary>
	public sealed class FmsSurveyPage : PageControl
	{
		private readonly FmsSurveyActionControl _survey_action_control;

		public FmsSurveyPage(IWindowContext window_context, FmsSurveyModel fms_survey, FmsSurveyActionModel fms_survey_action, ShopModel shop) : base(window_context, fms_survey.fms_survey_name)
		{
			_survey_action_control = new FmsSurveyActionControl(window_context, fms_survey, fms_survey_action, shop);

			BackgroundColor = AppStyle.FmsBackgroundColor;

			Content = new ScrollView
			{
				Content = _survey_action_control
			};
		}
	}
}
