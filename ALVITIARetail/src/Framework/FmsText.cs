/*
 * Shows the optional header and the field's label as word-wrapped, read-only text. It stores
 * nothing, so loading and saving do nothing and it reports no values.
 */
using System.Threading.Tasks;
using Xamarin.Forms;
using ALVITIA.Forms;
using ALVITIA.Models;
using static ALVITIA.Forms.Properties.BindingProperties;
using static ALVITIA.Forms.Properties.ViewProperties;

namespace ALVITIA.Framework
{
    public class FmsText : FmsControl
    {
        public FmsText(IWindowContext window_context, FmsJsonData data, int depth) : base(window_context, data, depth)
        {
        }

        public override void Initialize(FmsSurveyActionModel fms_survey_action)
        {
            _tryAddHeader();
            var label = new TextControl(_window_context)
            {
                Text = _data.Label,
                LineBreakMode = LineBreakMode.WordWrap,
            };

            // Added without validation, since there is no input to check.
            _addView(label, false);
        }

        public override Task LoadAsync(ActionDataJson actionData)
        {

            return Task.CompletedTask;
        }

        public override Task SaveAsync(ActionDataJson actionData)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// An empty array means this field contributes no answer.
        /// </summary>
        public override string[] Values => new string[] { };
    }
}
