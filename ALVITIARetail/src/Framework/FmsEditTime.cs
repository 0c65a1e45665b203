/*
 * Edits a time of day for one survey field and stores it as hours:minutes:seconds text. LoadAsync
 * parses the stored text into the time picker, falling back to TimeOfDay.Default, and SaveAsync
 * and Values format the picked time back into text. Selecting a time reports a completed change,
 * and PerformValidation passes once a time is set.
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
    public class FmsEditTime : FmsControl
    {
        public FmsEditTime(IWindowContext window_context, FmsJsonData data, int depth) : base(window_context, data, depth) { }

        TimeControl editText;

        public override void Initialize(FmsSurveyActionModel fms_survey_action)
        {
            _tryAddHeader();

            editText = new TimeControl(_window_context) { BackgroundColor = AppStyle.FmsEditTextBackgroundColor, HeightRequest = 48 };
            editText.TimeSelected += (object sender, TimeOfDayChangedEventArgs e) => ValueChanged(ValidationReason.Completed);
            _addView(editText, true);
        }

        public override Task LoadAsync(ActionDataJson actionData)
        {
            if (actionData.mValues.ContainsKey(_data.Id))
            {
                // An exact pattern is tried first, then a general invariant parse; the text that
                // SaveAsync writes, such as 08:30:00, parses to 8 h 30 min. If neither parse
                // succeeds, the picker resets to TimeOfDay.Default.
                if (TimeSpan.TryParseExact(actionData.mValues[_data.Id] ?? string.Empty, "HH:mm:ss", CultureInfo.InvariantCulture, out TimeSpan time))
                    editText.Time = TimeOfDay.FromTimeSpan(time);
                else if (TimeSpan.TryParse(actionData.mValues[_data.Id] ?? string.Empty, CultureInfo.InvariantCulture, out time))
                    editText.Time = TimeOfDay.FromTimeSpan(time);
                else
                    editText.Time = TimeOfDay.Default;
                // The log shows "null" when the picker ends up without a time.
                Log.Debug("FMS time: {0}", editText.Time.IsNotNull() ? editText.Time.TimeSpan.ToString() : "null");
            }
            else
            {
                // A missing key resets the picker, so no time is left over from an earlier load.
                editText.Time = TimeOfDay.Default;
            }
            return Task.CompletedTask;
        }

        public override Task SaveAsync(ActionDataJson actionData)
        {
            // The escaped colons are literal separators in a TimeSpan format; with no time an
            // empty string is saved.
            actionData.mValues[_data.Id] = editText.Time.IsNotNull() ? editText.Time.TimeSpan.ToString("hh\\:mm\\:ss", CultureInfo.InvariantCulture) : string.Empty;
            return Task.CompletedTask;
        }

        public override bool PerformValidation()
        {
            var result = editText.Time.IsNotNull();
            ValidationScope.IsValid[editText] = result;
            return result;
        }

        public override string[] Values { get { return new[] { editText.Time.IsNotNull() ? editText.Time.TimeSpan.ToString("hh\\:mm\\:ss", CultureInfo.InvariantCulture) : string.Empty }; } }
    }
}
