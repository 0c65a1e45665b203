/*
 * Edits a date for one survey field and stores it as day.month.year text under the field id.
 * LoadAsync parses the stored text into the date picker, and SaveAsync and Values format the
 * picker's date back into the same shape. Picking a date reports a completed change.
 * PerformValidation passes once the picker holds a date and records that result against the
 * picker.
 */
using System;
using System.Globalization;
using System.Resources;
using System.Threading.Tasks;

using ALVITIA.Forms;
using ALVITIA.Forms.Properties;
using ALVITIA.Models;

namespace ALVITIA.Framework
{
    public class FmsEditDate : FmsControl
    {
        public FmsEditDate(IWindowContext window_context, FmsJsonData data, int depth) : base(window_context, data, depth) { }

        DateControl editText;

        public override void Initialize(FmsSurveyActionModel fms_survey_action)
        {
            _tryAddHeader();

            editText = new DateControl(_window_context) { BackgroundColor = AppStyle.FmsEditTextBackgroundColor, HeightRequest = 48 };
            // Each selection raises ValueChanged with reason Completed, so the change is reported
            // as soon as a date is picked.
            editText.DateSelected += (object sender, DateChangedEventArgs e) => ValueChanged(ValidationReason.Completed);
            _addView(editText, true);
        }

        public override Task LoadAsync(ActionDataJson actionData)
        {
            if (actionData.mValues.ContainsKey(_data.Id))
            {
                // The exact dd.MM.yyyy pattern matches the text SaveAsync writes, and a general
                // invariant-culture parse is the fallback. A failed parse, or a DateTime.MinValue
                // result, resets the picker to Date.Default.
                if (DateTime.TryParseExact(actionData.mValues[_data.Id] ?? string.Empty, "dd.MM.yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime date) && date != DateTime.MinValue)
                    editText.Date = Date.FromDateTime(date);
                else if (DateTime.TryParse(actionData.mValues[_data.Id] ?? string.Empty, CultureInfo.InvariantCulture, DateTimeStyles.None, out date) && date != DateTime.MinValue)
                    editText.Date = Date.FromDateTime(date);
                else
                    editText.Date = Date.Default;
                Log.Debug("FMS date: {0}", editText.Date.DateTime.ToString());
            }
            else
            {
                // A missing key also resets the picker, so a date from an earlier load is not
                // kept.
                editText.Date = Date.Default;
            }
            return Task.CompletedTask;
        }

        public override Task SaveAsync(ActionDataJson actionData)
        {
            // Quoting the dots makes the separators literal, which gives exactly the pattern the
            // first parse in LoadAsync expects; with no date an empty string is stored.
            actionData.mValues[_data.Id] = editText.Date.IsNotNull() ? editText.Date.DateTime.ToString("dd'.'MM'.'yyyy", CultureInfo.InvariantCulture) : string.Empty;
            return Task.CompletedTask;
        }

        public override bool PerformValidation()
        {
            var result = editText.Date.IsNotNull();
            ValidationScope.IsValid[editText] = result;
            return result;
        }

        public override string[] Values { get { return new[] { editText.Date.IsNotNull() ? editText.Date.DateTime.ToString("dd'.'MM'.'yyyy", CultureInfo.InvariantCulture) : string.Empty }; } }
    }
}
