/*
 * Keeps a list of material records for one survey field and moves it between the action data and
 * the form. LoadAsync reads the comma-separated id string stored under the field id, resolves each
 * id through the material service and keeps the records that are found. SaveAsync and Values turn
 * the held records back into a comma-joined id string. PerformValidation passes when at least one
 * material is held and records that result against the button. Initialize has to run before
 * PerformValidation, because it creates the button used as the validation key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ALVITIA.Forms;
using ALVITIA.Forms.Properties;
using ALVITIA.Models;
using Xamarin.Forms;

namespace ALVITIA.Framework
{
    public class FmsDeliveryButton_Material : FmsControl
    {
        public FmsDeliveryButton_Material(IWindowContext window_context, FmsJsonData data, int depth) : base(window_context, data, depth)
        {
        }
        TextButton button;
        readonly List<MaterialModel> materials = new List<MaterialModel>();
        public override void Initialize(FmsSurveyActionModel fms_survey_action)
        {
            _tryAddHeader();
            _tryAddLabel();
            button = new TextButton(_window_context)
            {
                Text = _data.Header ?? string.Empty,
                ClickedCommand = new Command(() =>
                {
                    return;
                }),
            };
            _addView(button, true);
            var label = new TextControl(_window_context)
            {
                Text = "This feature (fms delivery material) is not implemented yet.",
            };
            _addView(label, true);
        }
        public override Task LoadAsync(ActionDataJson actionData)
        {
            if (actionData.mValues.ContainsKey(_data.Id))
            {
                if (!string.IsNullOrWhiteSpace(actionData.mValues[_data.Id]))
                {
                    // For a stored value of "12,40" this makes two GetById calls; an id that
                    // yields null is dropped by the Where.
                    materials.AddRange(actionData.mValues[_data.Id].Split(',').Select(i => _wrapper.Get<Retail.MaterialService>().GetById(0, i.ToLong())).Where(r => r != null));
                }
                else
                {
                    materials.Clear();
                }
            }
            return Task.CompletedTask;
        }
        public override Task SaveAsync(ActionDataJson actionData)
        {
            // With no materials the stored entry is left unchanged rather than overwritten with an
            // empty string.
            if (materials.Count > 0)
                actionData.mValues[_data.Id] = materials.Select(r => r.id).Join(",");
            return Task.CompletedTask;
        }
        public override bool PerformValidation()
        {
            var result = materials.Count > 0;
            ValidationScope.IsValid[button] = result;
            return result;
        }
        public override string[] Values { get { return new string[] { materials.Select(r => r.id).Join(",") }; } }
    }
}
