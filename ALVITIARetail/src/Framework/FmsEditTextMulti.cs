/*
 * Binds a multi-line text field to the action data under the field id. The editor's height comes
 * from the configured line count. Its validation trigger is forwarded to ValueChangedAsync. Stored
 * text is loaded into the editor and saved back as it is, with null turned into an empty string,
 * and the field validates once it contains non-whitespace text.
 */
using System;
using System.Linq;
using System.Resources;
using System.Threading.Tasks;

using ALVITIA.Forms;
using ALVITIA.Forms.Properties;
using ALVITIA.Models;

namespace ALVITIA.Framework
{
    public class FmsEditTextMulti : FmsControl
    {
        public FmsEditTextMulti(IWindowContext window_context, FmsJsonData data, int depth) : base(window_context, data, depth) { }

        TextEditMultilineControl editor;

        public override void Initialize(FmsSurveyActionModel fms_survey_action)
        {
            _tryAddHeader();

            var height = Math.Max(_data.Lines, 1) * 48;
            editor = new TextEditMultilineControl(_window_context) { HeightRequest = height, BackgroundColor = AppStyle.FmsEditTextBackgroundColor };
            ViewProperties.SetTriggerValidationFunction(editor, async (control, reason) =>
            {
                await ValueChangedAsync(reason);
            });
            _addView(editor, true);
        }

        public override Task LoadAsync(ActionDataJson actionData)
        {
            if (actionData.mValues.ContainsKey(_data.Id))
            {
                // If the key is absent the editor text is left unchanged.
                editor.Text = actionData.mValues[_data.Id] ?? string.Empty;
            }
            return Task.CompletedTask;
        }

        public override Task SaveAsync(ActionDataJson actionData)
        {
            actionData.mValues[_data.Id] = editor.Text ?? string.Empty;
            return Task.CompletedTask;
        }

        public override bool PerformValidation()
        {
            // Whitespace-only text counts as empty, so it fails validation.
            var result = !string.IsNullOrWhiteSpace(editor.Text);
            ValidationScope.IsValid[editor] = result;
            return result;
        }

        public override string[] Values { get { return new[] { editor.Text ?? string.Empty }; } }
    }
}
