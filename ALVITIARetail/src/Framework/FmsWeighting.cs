/*
 * Builds a bold label and a numeric entry field for each non-empty string in Values, then an error
 * label, and checks the sum of the entered numbers against a limit. Param_3 gives the limit and
 * Param_4 picks the comparison; on failure, the message is looked up in ErrorMessages under the
 * raw Param_4 text. Each field is stored in mValues under the control id plus a running index.
 * Initialize must run before LoadAsync, SaveAsync or PerformValidation, because those walk the
 * _textedits list it fills.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using Xamarin.Forms;

using ALVITIA;
using ALVITIA.Forms;
using ALVITIA.Models;
using ALVITIA.Forms.Properties;

namespace ALVITIA.Framework
{
    public class FmsWeighting : FmsControl
    {
        /// <summary>
        /// Result of the latest _validate run; PerformValidation refreshes it before returning it.
        /// </summary>
        private bool _is_valid = false;

        private TextControl _label_error;
        /// <summary>
        /// id is the field's key in mValues and label is its source text from Values; entries stay
        /// in Values order.
        /// </summary>
        private readonly List<(string id, string label, TextEditControl textedit)> _textedits = new List<(string, string, TextEditControl)>();

        /// <summary>
        /// Constructor
        /// </summary>
        public FmsWeighting(IWindowContext window_context, FmsJsonData data, int depth)
            : base(window_context, data, depth)
        {
        } // FmsWeighting

        /// <summary>
        /// Initializes this view
        /// </summary>
        public override void Initialize(FmsSurveyActionModel fms_survey_action)
        {
            _tryAddHeader();

            var values = _data.Values;
            // Missing Values gives no fields, only the error label.
            if (values == null)
            {
                values = new string[] { };
            } // if

            int count = 0;
            foreach (var value in values)
            {
                // Empty strings are skipped without using up an index, so Values {"Box", "",
                // "Lid"} with id "w" gives keys "w_1" and "w_2".
                if (!String.IsNullOrEmpty(value))
                {
                    var label = new TextControl(_window_context)
                    {
                        Text = value,
                        FontAttributes = FontAttributes.Bold,
                        FontSize = 16,
                        LineBreakMode = LineBreakMode.WordWrap,
                    }; // label
                    _addView(label, false);

                    var id = $"{_data.Id}_{++count}";

                    var edit_text = new TextEditControl(_window_context)
                    {
                        BackgroundColor = AppStyle.FmsEditTextBackgroundColor,
                        HeightRequest = 48,

                        TextChangedCommand = new Command<TextChangedEventArgs>(e =>
                        {
                            // Inside the delayed action, _validate runs before ValueChanged, so
                            // the field state and error text are already current when the change
                            // is reported.
                            EventWithDelay.InvokeOnMainThread(500, () =>
                            {
                                _validate();

                                ValueChanged(ValidationReason.ValueParsed);
                            });
                        }),
                        CompletedCommand = new Command(() =>
                        {
                            ValueChanged(ValidationReason.FocusLost);
                        }),
                    }; // edit_text
                    _addView(edit_text);

                    _textedits.Add((id, value, edit_text));
                } // if
            } // foreach

            _label_error = new TextControl(_window_context)
            {
                FontSize = 16,
                LineBreakMode = LineBreakMode.WordWrap,
            }; // _label_error
            _addView(_label_error, false);

            // Runs once at start so the empty fields are already marked and the error label
            // matches them.
            _validate();
        } // Initialize

        /// <summary>
        /// Validates the current state
        /// </summary>
        private void _validate()
        {
            decimal value = 0;

            foreach (var (id, label, textedit) in _textedits)
            {
                // Commas become dots and the text is parsed with the invariant culture, so "1,5"
                // gives 1.5 but "1,000" gives 1. Empty or unparsable text marks the field invalid
                // and adds nothing to the sum.
                if (Decimal.TryParse((textedit.Text ?? String.Empty).Replace(",", "."), NumberStyles.Any, CultureInfo.InvariantCulture, out var current_value))
                {
                    DeclarationScope.IsValid[textedit] = true;

                    value += current_value;
                } // if
                else
                {
                    DeclarationScope.IsValid[textedit] = false;
                } // if
            } // foreach

            var weight = _data.Param_3.ToLong(0);
            var validation_option = _data.Param_4.ToLong(0);

            // Options 1 to 6 compare the sum with the limit as less than, at most, greater than,
            // at least, equal and not equal; any other value passes. For example, a limit of 10,
            // option 2 and fields 4 and 6.5 give 10.5 <= 10, which fails.
            var is_valid = validation_option switch
            {
                1 => value < weight,
                2 => value <= weight,
                3 => value > weight,
                4 => value >= weight,
                5 => value == weight,
                6 => value != weight,
                _ => true,
            };

            // The overall result is applied to all fields together, separately from the per-field
            // parse state set above.
            ValidationScope.IsValid[_textedits.Select(o => o.textedit).ToArray()] = is_valid;

            if (!is_valid && (_data.ErrorMessages != null))
            {
                // The key is the raw Param_4 text, so option "2" looks up the key "2"; with no
                // matching entry the label stays empty even though the check failed.
                if (_data.ErrorMessages.TryGetValue(_data.Param_4 ?? "", out var error_message))
                {
                    _label_error.Text = error_message;
                } // if
                else
                {
                    _label_error.Text = "";
                } // if
            }
            else
            {
                _label_error.Text = "";
            } // if

            _is_valid = is_valid;
        } // _validate

        /// <summary>
        /// Load this control
        /// </summary>
        public override Task LoadAsync(ActionDataJson actionData)
        {
            foreach (var (id, label, textedit) in _textedits)
            {
                // Only keys that are present are copied, so fields with no stored value keep their
                // current text; a stored null becomes empty text.
                if (actionData.mValues.ContainsKey(id))
                {
                    textedit.Text = actionData.mValues[id] ?? String.Empty;
                } // if
            } // foreach

            return Task.CompletedTask;
        } // LoadAsync

        /// <summary>
        /// Save this control
        /// </summary>
        public override Task SaveAsync(ActionDataJson actionData)
        {
            foreach (var (id, label, textedit) in _textedits)
            {
                // Every field is written, replacing any earlier value under the same key.
                actionData.mValues[id] = textedit.Text ?? String.Empty;
            } // foreach

            return Task.CompletedTask;
        } // SaveAsync

        /// <summary>
        /// Perform validation
        /// </summary>
        public override bool PerformValidation()
        {
            _validate();

            return _is_valid;
        } // PerformValidation

        /// <summary>
        /// Gets the value
        /// </summary>
        public override string[] Values
        {
            // Returns each field's raw text in order, not the parsed sum.
            get => _textedits.Select(o => o.textedit.Text ?? String.Empty).ToArray();
        } // Values
    }
}
