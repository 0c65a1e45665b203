/*
 * Draws a thin gray divider, after an optional header, to separate survey items. It holds no
 * answer, so loading and saving do nothing and Values is empty.
 */
using System.Threading.Tasks;
using Xamarin.Forms;
using ALVITIA;
using ALVITIA.Forms;
using ALVITIA.Models;

namespace ALVITIA.Framework
{
    public class FmsBreaklineSmall : FmsControl
    {
        public FmsBreaklineSmall(IWindowContext window_context, FmsJsonData data, int depth) : base(window_context, data, depth)
        {
        }

        public override void Initialize(FmsSurveyActionModel fms_survey_action)
        {
            _tryAddHeader();

            // A fixed height of 2 keeps it a line, and it is added without the validation wrapping
            // that input controls get.
            BoxView boxView = new BoxView() { HeightRequest = 2, Color = Xamarin.Forms.Color.Gray };
            _addView(boxView);
        }

        public override Task LoadAsync(ActionDataJson actionData)
        {
            return Task.CompletedTask;
        }

        public override Task SaveAsync(ActionDataJson actionData)
        {
            return Task.CompletedTask;
        }

        public override string[] Values => new string[0];
    }
}
