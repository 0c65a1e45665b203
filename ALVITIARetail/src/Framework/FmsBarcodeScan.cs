/*
 * Provides a single-line text field for a survey answer, stored under the item's Id as a string.
 * Initialize must run before LoadAsync, SaveAsync, validation or Values, because each of them
 * reads the field that Initialize creates.
 */
using System.Threading.Tasks;
using Xamarin.Forms;
using ALVITIA;
using ALVITIA.Barcode;
using ALVITIA.Forms;
using ALVITIA.Forms.Properties;
using ALVITIA.Models;

namespace ALVITIA.Framework
{
    public sealed class FmsBarcodeScan : FmsControl
    {
        private SerialTextEditControl editText;

        public FmsBarcodeScan(IWindowContext window_context, FmsJsonData data, int depth) : base(window_context, data, depth)
        {
        }

        public override void Initialize(FmsSurveyActionModel fms_survey_action)
        {
            _tryAddHeader();

            // Each text change reports a user-interaction change through ValueChanged, so
            // ValueChangedCommand must be assigned before the user can type.
            editText = new SerialTextEditControl(_window_context)
            {
                HasNfcButton = false,
                HeightRequest = 48,
                TextChangedCommand = new Command<TextChangedEventArgs>(e => ValueChanged(ValidationReason.UserInteraction)),
            };

            _addView(editText, true);
        }

        public override Task LoadAsync(ActionDataJson actionData)
        {
            if (actionData.mValues.ContainsKey(_data.Id))
            {
                editText.Text = actionData.mValues[_data.Id] ?? string.Empty;
            }

            return Task.CompletedTask;
        }

        public override Task SaveAsync(ActionDataJson actionData)
        {
            actionData.mValues[_data.Id] = editText.Text ?? string.Empty;

            return Task.CompletedTask;
        }

        public override bool PerformValidation()
        {
            // Whitespace-only text such as "  " counts as empty and fails, and the result is also
            // recorded on the field's validation scope.
            bool isValid = !string.IsNullOrWhiteSpace(editText.Text);

            ValidationScope.IsValid[editText] = isValid;

            return isValid;
        }

        public override string[] Values => new string[] { editText.Text ?? string.Empty };
    }
}
