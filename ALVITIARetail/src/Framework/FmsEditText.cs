/*
 * Binds a single-line text field to the action data value stored under the field id. Load copies
 * the stored text into the editor, save writes the editor text back, and a missing value becomes
 * an empty string. The editor's validation trigger is routed into ValueChangedAsync, and
 * PerformValidation passes only when the text has non-whitespace content.
 */
using System;
using System.Resources;
using System.Threading.Tasks;

using ALVITIA.Forms;
using ALVITIA.Forms.Properties;
using ALVITIA.Models;

namespace ALVITIA.Framework
{
    public class FmsEditText : FmsControl
    {
        public FmsEditText(IWindowContext window_context, FmsJsonData data, int depth) : base(window_context, data, depth) { }

        TextEditControl _edittext;

        public override void Initialize(FmsSurveyActionModel fms_survey_action)
        {
            _tryAddHeader();

            _edittext = new TextEditControl(_window_context) { BackgroundColor = AppStyle.FmsEditTextBackgroundColor, HeightRequest = 48 };
            // Whatever reason the editor reports when it triggers validation is passed on
            // unchanged to ValueChangedAsync, which is awaited.
            ViewProperties.SetTriggerValidationFunction(_edittext, async (control, reason) =>
            {
                await ValueChangedAsync(reason);
            });
            _addView(_edittext, true);
        }

        public override Task LoadAsync(ActionDataJson actionData)
        {
            if (actionData.mValues.ContainsKey(_data.Id))
            {
                // Without the key the editor keeps its current text; a null stored value is shown
                // as empty.
                _edittext.Text = actionData.mValues[_data.Id] ?? string.Empty;
            }
            return Task.CompletedTask;
        }

        public override Task SaveAsync(ActionDataJson actionData)
        {
            actionData.mValues[_data.Id] = _edittext.Text ?? string.Empty;
            return Task.CompletedTask;
        }

        public override bool PerformValidation()
        {
            // Text made only of spaces fails, just like null or empty text.
            var result = !string.IsNullOrWhiteSpace(_edittext.Text);
            ValidationScope.IsValid[_edittext] = result;
            return result;
        }

        public override string[] Values { get { return new[] { _edittext.Text ?? string.Empty }; } }
    }
}
