/*
 * Edits a date and time of day for one survey field. The control holds the value as a Unix
 * timestamp, while the action data holds local-time text. LoadAsync tries several text formats,
 * reads each as local time and converts it to UTC before building the timestamp. SaveAsync and
 * Values convert the timestamp back to local time and write it as dd.MM.yyyy HH:mm:ss.
 * PerformValidation requires both the timestamp and the inner time control's time to be set.
 */
using System;
using System.Globalization;
using System.Resources;
using System.Threading.Tasks;

using ALVITIA.Forms;
using ALVITIA.Forms.Properties;
using ALVITIA.Models;
using Xamarin.Forms;

namespace ALVITIA.Framework
{
    public class FmsEditDateTime : FmsControl
    {
        public FmsEditDateTime(IWindowContext window_context, FmsJsonData data, int depth) : base(window_context, data, depth) { }

        DateTimeControl editText;

        public override void Initialize(FmsSurveyActionModel fms_survey_action)
        {
            _tryAddHeader();

            editText = new DateTimeControl(_window_context)
            {
                BackgroundColor = AppStyle.FmsEditTextBackgroundColor,
                HeightRequest = 48,
                UnixTimestampSelectedCommand = new Command<UnixTimestampChangedEventArgs>(e => ValueChanged(ValidationReason.Completed)),
            };
            _addView(editText, true);
        }

        public override Task LoadAsync(ActionDataJson actionData)
        {
            if (actionData.mValues.ContainsKey(_data.Id))
            {
                // The parses go from the date-only pattern, to the full pattern that SaveAsync
                // writes, to a general parse. AssumeLocal treats the text as device-local time and
                // ToUniversalTime shifts it to UTC, so a stored 14:00:00 on a UTC+2 device becomes
                // 12:00 UTC in the timestamp. Text that cannot be parsed falls back to Epoch.
                if (DateTime.TryParseExact(actionData.mValues[_data.Id] ?? string.Empty, "dd.MM.yyyy", CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal, out DateTime date) && date != DateTime.MinValue)
                    editText.UnixTimestamp = UnixTimestamp.FromDateTime(date.ToUniversalTime());
                else if (DateTime.TryParseExact(actionData.mValues[_data.Id] ?? string.Empty, "dd.MM.yyyy HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal, out date) && date != DateTime.MinValue)
                    editText.UnixTimestamp = UnixTimestamp.FromDateTime(date.ToUniversalTime());
                else if (DateTime.TryParse(actionData.mValues[_data.Id] ?? string.Empty, CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal, out date) && date != DateTime.MinValue)
                    editText.UnixTimestamp = UnixTimestamp.FromDateTime(date.ToUniversalTime());
                else
                    editText.UnixTimestamp = UnixTimestamp.Epoch;
                Log.Debug("FMS dateTime: {0}", editText.UnixTimestamp.FormatInternational(gmt: false));
            }
            else
            {
                // A missing key resets the control to Epoch, so no value is carried over from
                // before.
                editText.UnixTimestamp = UnixTimestamp.Epoch;
            }
            return Task.CompletedTask;
        }

        public override Task SaveAsync(ActionDataJson actionData)
        {
            // ToLocalTime reverses the UTC shift made in LoadAsync, so saving and then reloading
            // gives back the same wall-clock time.
            actionData.mValues[_data.Id] = editText.UnixTimestamp.IsNotNull() ? editText.UnixTimestamp.DateTime.ToLocalTime().ToString("dd'.'MM'.'yyyy HH':'mm':'ss", CultureInfo.InvariantCulture) : string.Empty;
            return Task.CompletedTask;
        }

        public override bool PerformValidation()
        {
            // The time part is checked separately, because the timestamp alone being set does not
            // show that a time of day was chosen.
            var result = editText.UnixTimestamp.IsNotNull() && editText.TimeControl.Time.IsNotNull();
            ValidationScope.IsValid[editText] = result;
            return result;
        }

        /// <summary>
        /// Formatted with ToLocalTime, so this text matches the saved value.
        /// </summary>
        public override string[] Values { get { return new[] { editText.UnixTimestamp.IsNotNull() ? editText.UnixTimestamp.DateTime.ToLocalTime().ToString("dd'.'MM'.'yyyy HH':'mm':'ss", CultureInfo.InvariantCulture) : string.Empty }; } }
    }
}
