/*
 * Shows a validation message as wrapped text in a padded, tinted box. The text starts empty, and
 * other code sets it through GetTextControl after Initialize has run. The field is always visible
 * and always valid, stores nothing and reports no values.
 */
using Xamarin.Forms;
using ALVITIA.Forms;
using static ALVITIA.Forms.Properties.BindingProperties;
using ALVITIA.Models;
using System.Threading.Tasks;

namespace ALVITIA.Framework
{
    public class FmsValidationMessage : FmsControl
    {
        TextControl _label;

        public FmsValidationMessage(IWindowContext window_context, FmsJsonData data, int depth) : base(window_context, data, depth)
        {
        }

        /// <summary>
        /// Returns null until Initialize has created the label.
        /// </summary>
        public TextControl GetTextControl()
        {
            return _label;
        }

        public override void Initialize(FmsSurveyActionModel fms_survey_action)
        {
            _label = new TextControl(_window_context)
            {
                FontSize = 16,
                LineBreakMode = LineBreakMode.WordWrap,
                TextColorNormal = Color.FromHex("#FF4E4E"),
            };
            var frame = new ContentView()
            {
                Padding = 10, 
                BackgroundColor = Color.FromHex("#F2DEDE"),
                Content = _label,
            };
            frame.SetMaster(_label);
            // Added without validation and without a header, unlike input fields.
            _addView(frame, false);
        }

        public override Task LoadAsync(ActionDataJson actionData)
        {
            return Task.CompletedTask;
        }

        public override Task SaveAsync(ActionDataJson actionData)
        {
            return Task.CompletedTask;
        }

        public override bool IsVisible => true;
        public override string[] Values => new string[] { };

        /// <summary>
        /// Always valid, so the message itself never fails the validation it reports on.
        /// </summary>
        public override bool PerformValidation()
        {
            return true;
        }
    }
}
