/*
 * Holds the postool records picked for one survey field and round-trips them through the action
 * data as a comma-separated list of ids. On load, each id in the stored string is looked up
 * through the postool service, and ids that return null are discarded. On save, and in Values, the
 * ids of the held records are joined with commas. Validation requires at least one postool and
 * marks the button created in Initialize, so Initialize must come first.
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
    public class FmsDeliveryButton_Postool : FmsControl
    {
        public FmsDeliveryButton_Postool(IWindowContext window_context, FmsJsonData data, int depth) : base(window_context, data, depth)
        {
        }
        TextButton button;
        readonly List<PostoolModel> postools = new List<PostoolModel>();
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
                Text = "This feature (fms delivery postool) is not implemented yet.",
            };
            _addView(label, true);
        }
        public override Task LoadAsync(ActionDataJson actionData)
        {
            if (actionData.mValues.ContainsKey(_data.Id))
            {
                if (!string.IsNullOrWhiteSpace(actionData.mValues[_data.Id]))
                {
                    // A value such as "7,9,15" makes three lookups; only the ids that resolve to a
                    // record are added.
                    postools.AddRange(actionData.mValues[_data.Id].Split(',').Select(i => _wrapper.Get<Retail.PostoolService>().GetById(0, i.ToLong())).Where(r => r != null));
                }
                else
                {
                    postools.Clear();
                }
            }
            return Task.CompletedTask;
        }
        public override Task SaveAsync(ActionDataJson actionData)
        {
            // An empty list skips the write, so whatever the key held before is kept.
            if (postools.Count > 0)
                actionData.mValues[_data.Id] = postools.Select(r => r.id).Join(",");
            return Task.CompletedTask;
        }
        public override bool PerformValidation()
        {
            var result = postools.Count > 0;
            ValidationScope.IsValid[button] = result;
            return result;
        }
        public override string[] Values { get { return new string[] { postools.Select(r => r.id).Join(",") }; } }
    }
}
