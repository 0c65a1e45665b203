/*
 * Presents a labelled yes/no answer and stores it under the item's Id as the text "true" or
 * "false". Initialize must run first, because loading, saving and Values all read the checkbox it
 * creates.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using ALVITIA;
using ALVITIA.Forms;
using ALVITIA.Forms.Properties;
using ALVITIA.Models;

namespace ALVITIA.Framework
{
    public class FmsCheckBox : FmsControl
    {
        private LabeledCheckBoxControl control;

        public FmsCheckBox(IWindowContext window_context, FmsJsonData data, int depth) : base(window_context, data, depth)
        {
        }

        public override void Initialize(FmsSurveyActionModel fms_survey_action)
        {
            _tryAddHeader();

            control = new LabeledCheckBoxControl(_window_context)
            {
                Text = _data.Label,
                CheckedChangedCommand = new Command<ALVITIA.Forms.CheckedChangedEventArgs>(e => ValueChanged(ValidationReason.UserInteraction))
            };

            _addView(control, true);
        }

        public override Task LoadAsync(ActionDataJson actionData)
        {
            if (actionData.mValues.ContainsKey(_data.Id))
            {
                // Any stored text containing "true" checks the box, while "false", empty or null
                // leaves it unchecked. A missing Id keeps the current state.
                control.Checked = (actionData.mValues[_data.Id] ?? string.Empty).Contains("true");
            }

            return Task.CompletedTask;
        }

        public override Task SaveAsync(ActionDataJson actionData)
        {
            actionData.mValues[_data.Id] = control.Checked ? "true" : "false";

            return Task.CompletedTask;
        }

        /// <summary>
        /// Values mirrors exactly what SaveAsync writes, as a single element.
        /// </summary>
        public override string[] Values => new string[] { control.Checked ? "true" : "false" };
    }
}
