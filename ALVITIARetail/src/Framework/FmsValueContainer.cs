using System;
using System.Linq;
using System.Threading.Tasks;

using ALVITIA;
using ALVITIA.Forms;
using ALVITIA.Models;
using ALVITIA.Forms.Properties;

namespace ALVITIA.Framework
{
    public class FmsValueContainer : FmsControl
    {

        private bool _is_valid = false;

        /// <summary>
        /// Get all child controls
        /// </summary>
        public FmsControl[] ChildControls
        {
            // Children are found by id prefix only, so any control whose id begins with this
            // container's id plus an underscore counts, including the validation label and
            // grandchildren. For id "q1" this matches "q1_1", "q1_validation" and "q1_1_2".
            get => AllControls.Where(w => w.Data.Id.StartsWith($"{_data.Id}_")).ToArray();
        } // get

        /// <summary>
        /// Constructor
        /// </summary>
        public FmsValueContainer(IWindowContext window_context, FmsJsonData data, int depth)
            : base(window_context, data, depth)
        {
        } // FmsValueContainer

        /// <summary>
        /// Get validation label
        /// </summary>
        private TextControl _getValidationLabel()
        {
            // find validation label reference
            return (AllControls.FirstOrDefault(c => c.Data.Id == $"{_data.Id}_validation") as FmsValidationMessage)?.GetTextControl();
        } // _getValidationLabel

        /// <summary>
        /// Initializes this view
        /// </summary>
        public override void Initialize(FmsSurveyActionModel fms_survey_action)
        {
            _tryAddHeader();

            // Validation runs at initialization so that the message and the validity state match
            // the starting selection.
            _validate();
        } // Initialize

        /// <summary>
        /// Load this value container
        /// </summary>
        public override Task LoadAsync(ActionDataJson actionData)
        {
            return Task.CompletedTask;
        } // LoadAsync

        /// <summary>
        /// Save this value container
        /// </summary>
        public override Task SaveAsync(ActionDataJson actionData)
        {
            return Task.CompletedTask;
        } // SaveAsync

        /// <summary>
        /// Returns if at least one child control is visible
        /// </summary>
        public override bool IsVisible
        {
            get => ChildControls.Any(c => c.Views.Any(v => v.IsVisible));
        } // IsVisible

        /// <summary>
        /// Get list of values
        /// </summary>
        public override string[] Values
        {
            // A child counts as ticked when one of its values is the string "true". The container
            // reports the labels of the ticked children, not their ids.
            get => ChildControls.Where(c => "true".IsAny(c.Values)).Select(c => c.Data.Label).ToArray();
        } // Values

        /// <summary>
        /// Perform validation
        /// </summary>
        public override bool PerformValidation()
        {
            _validate();

            return _is_valid;
        } // PerformValidation

        /// <summary>
        /// Counts the ticked children and checks the count against the optional limits in Param_3
        /// (minimum) and Param_4 (maximum), both inclusive. It then picks a message, using the
        /// custom ERROR_MIN_MAX, ERROR_MIN or ERROR_MAX text first.
        /// </summary>
        private void _validate()
        {
            // An empty or missing Param_3 means there is no minimum. A non-empty value that fails
            // to parse becomes 0, which every count satisfies.
            long? min = String.IsNullOrEmpty(_data.Param_3) ? (long?)null : _data.Param_3.ToLong(0);
            // An empty or missing Param_4 means there is no maximum. A non-empty value that fails
            // to parse becomes 0, so any ticked option then fails the maximum.
            long? max = String.IsNullOrEmpty(_data.Param_4) ? (long?)null : _data.Param_4.ToLong(0);
            var check = Values.Length;

            bool valid_min = true;
            if (min.HasValue)
            {
                valid_min = check >= min.Value;
            } // if

            bool valid_max = true;
            if (max.HasValue)
            {
                valid_max = check <= max.Value;
            } // if

            string error_message = null;
            // Both limits fail together only when min is greater than max, for example min 3, max
            // 1 and a count of 2.
            if (!valid_min && !valid_max)
            {
                if (_data.ErrorMessages != null && _data.ErrorMessages.TryGetValue("ERROR_MIN_MAX", out var value_error_message))
                {
                    error_message = value_error_message;
                }
                else
                {
                    error_message = $"ERROR: value count is {check}, min required value count is {min.Value}, max required value count is {max.Value}";
                } // if
            }
            else if (!valid_min)
            {
                if (_data.ErrorMessages != null && _data.ErrorMessages.TryGetValue("ERROR_MIN", out var value_error_message))
                {
                    error_message = value_error_message;
                }
                else
                {
                    error_message = $"ERROR: value count is {check}, min required value count is {min.Value}";
                } // if
            }
            else if (!valid_max)
            {
                if (_data.ErrorMessages != null && _data.ErrorMessages.TryGetValue("ERROR_MAX", out var value_error_message))
                {
                    error_message = value_error_message;
                }
                else
                {
                    error_message = $"ERROR: value count is {check}, max required value count is {max.Value}";
                } // if
            } // if

            // Validity is defined by whether both limit checks passed, so a configured custom
            // message that is empty still reports a failed check.
            var is_valid = valid_min && valid_max;

            var validation_control = _getValidationLabel();
            if (validation_control != null)
            {
                validation_control.Text = error_message;
                // Both the label text and its visibility are updated together on every validation.
                // If no validation label exists, the result is stored but nothing is shown.
                ValidationScope.IsVisible[validation_control] = !is_valid;
            } // if

            _is_valid = is_valid;
        } // _validate
    } // FmsValueContainer
} // ALVITIA.Framework
