/*
 * Renders a dropdown survey field. The last non-blank configured value becomes the text of a free
 * "other" entry, and the remaining values become fixed options after a leading empty option.
 * Initialize must run before LoadAsync, SaveAsync, PerformValidation or Values, because they all
 * read the dropdown it creates. Selection changes go back through ValueChangedAsync, so validation
 * runs again.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using ALVITIA.Forms;
using ALVITIA.Models;
using static ALVITIA.Forms.Properties.ViewProperties;
using static ALVITIA.Forms.Properties.ValidationScope;

namespace ALVITIA.Framework
{
    public class FmsSpinnerWithOther : FmsControl
    {
        SelectBoxWithOther dropdown;

        public FmsSpinnerWithOther(IWindowContext window_context, FmsJsonData data, int depth) : base(window_context, data, depth)
        {
        }

        public override void Initialize(FmsSurveyActionModel fms_survey_action)
        {
            _tryAddHeader();
            _tryAddLabel();
            // Blank values are dropped first, so the "other" text is the last non-blank entry. For
            // values ["Red", "Blue", "", "Other"] the options become empty, Red and Blue, and the
            // other text is "Other". Every value equal to it is removed, not only the last one.
            // With no values, otherValue is null and the translated default is used.
            var values = _data.Values.Where(v => !string.IsNullOrWhiteSpace(v)).ToArray();
            string otherValue = values.LastOrDefault();
            values = values.Where(v => v != otherValue).ToArray();
            dropdown = new SelectBoxWithOther(_window_context)
            {
                OtherEntryText = otherValue ?? "#other".Translate(),
                Source = OptionSource.Create(() => new[] { Option.EmptyOption }.Concat(values.Select(Option.FromString))),
            };
            dropdown.SetTriggerValidationFunction(async (control, reason) =>
            {
                await ValueChangedAsync(reason);
            });
            _addView(dropdown, validated: true);
        }

        public override Task LoadAsync(ActionDataJson actionData)
        {
            // A missing key leaves the current selection as it is, and a blank stored value resets
            // it to the empty option.
            if (actionData.mValues.ContainsKey(_data.Id))
            {
                if (!string.IsNullOrWhiteSpace(actionData.mValues[_data.Id]))
                {
                    dropdown.SelectedOption = Option.FromString(actionData.mValues[_data.Id]);
                }
                else
                {
                    dropdown.SelectedOption = Option.EmptyOption;
                }
            }
            return Task.CompletedTask;
        }

        public override Task SaveAsync(ActionDataJson actionData)
        {
            // Nothing is written while the empty option is selected, so a value stored earlier
            // under this id stays in actionData.
            if (!dropdown.SelectedOption.IsEmpty)
                actionData.mValues[_data.Id] = (string)dropdown.SelectedOption.Key;
            return Task.CompletedTask;
        }

        public override bool PerformValidation()
        {
            // Only the empty option counts as unanswered.
            bool isValid = !dropdown.SelectedOption.IsEmpty;
            IsValid[dropdown] = isValid;
            return isValid;
        }

        public override string[] Values => new string[] { dropdown.SelectedOption.Key.Value ?? string.Empty };
    }
}
