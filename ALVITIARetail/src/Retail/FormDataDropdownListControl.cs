/*
 * Shows a form field as a dropdown whose options come from a common list named by the field's
 * source, optionally filtered and relabelled by expressions, and writes the chosen key back to the
 * row. LoadAsync is the entry point: it yields, then _updateControlsAsync builds the options and
 * wires up the source and the selection commands. Every choice goes through _setValueAsync, which
 * stores the value on the row and then has the view collection reapply the form rules.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ALVITIA.Expressions;
using ALVITIA.Forms;
using ALVITIA.Framework;
using ALVITIA.Models;
using Xamarin.Forms;

namespace ALVITIA.Retail
{
    public class FormDataDropdownListControl : SelectBox, IPermissionsDisable, IFormDataControl
    {
        private readonly IFormEntity _row;
        private readonly IFormData _form_data;
        private readonly IField _field;
        private readonly IFormRuleViewCollection _view_collection;

        /// <summary>
        /// Static cache shared by all instances of this class, so each distinct field source gets
        /// one LazyCommonList that later controls reuse.
        /// </summary>
        static readonly Dictionary<string, LazyCommonList> _lists = new Dictionary<string, LazyCommonList>();

        public FormDataDropdownListControl(
            IWindowContext window_context,
            IFormEntity row,
            IFormData form_data,
            IField field,
            IFormRuleViewCollection view_collection)
            : base(window_context)
        {
            _row = row;
            _form_data = form_data;
            _field = field;
            _view_collection = view_collection;

            StyleId = field.field_name;

            SelectDialogEnabled = true;
        }

        private async Task _updateControlsAsync()
        {
            // The first control for a source creates and caches the list, and later controls with
            // the same field_source get that same instance.
            if (!_lists.TryGetValue(_field.field_source, out var list))
            {
                list = _lists[_field.field_source] = new LazyCommonList(_wrapper, _field.field_source, CommonListOrder.VALUE);
            }

            // Without rules this stays a lazy projection over the cached list, so it is re-read
            // each time the source lambda enumerates it.
            var options = list.Select(tuple => Option.From(tuple.Key, tuple.Value));

            var option_filter_rule = _form_data.GetOptionFilterRule();

            if (option_filter_rule != null)
            {
                // Rule evaluation runs on a worker thread, and ToArrayAsync then fixes the
                // filtered result as an array.
                await Task.Run(async () =>
                {
                    options = await options.WhereAsync(async option =>
                    {
                        // Each option gets its own rule context with fresh "key" and "label"
                        // variables, so results cannot leak from one option to the next.
                        var rule_context = _row.NewRuleContext(new ExpressionSource
                        {
                            WindowContext = _window_context,
                            CodeTableName = _form_data.Table?.TableName,
                            CodeColumnName = nameof(_form_data.GetOptionFilterRule),
                            CodeEntityId = _form_data.form_data_id,
                        });

                        rule_context.SetVariable("key", (string)option.Key);
                        rule_context.SetVariable("label", option.Title);

                        // An option is kept only when the rule result converts to true, and the
                        // filter sees the untransformed label because relabelling happens later.
                        return ExpressionHelper.ToBool(await ExpressionInterpreter.EvaluateExpressionAsync(rule_context, option_filter_rule));
                    })
                    .ToArrayAsync();
                });
            }

            var expr_transform_label = _field.field_source_transform_label_code;

            if (expr_transform_label != null)
            {
                await Task.Run(async () =>
                {
                    // Unlike the filter, one context is reused for every option, and "key" and
                    // "label" are overwritten before each evaluation.
                    var rule_context_transform_label = _row.NewRuleContext(new ExpressionSource
                    {
                        WindowContext = _window_context,
                        CodeTableName = _field.Table?.TableName,
                        CodeColumnName = nameof(_field.field_source_transform_label_code),
                        CodeEntityId = _field.field_id,
                    });

                    options = await options.ToAsyncEnumerable().SelectAwait(async option =>
                    {
                        rule_context_transform_label.SetVariable("key", (string)option.Key);
                        rule_context_transform_label.SetVariable("label", option.Title);
                        // When the expression yields null, the option keeps its original title
                        // instead of getting an empty label.
                        var new_label = (await ExpressionInterpreter.EvaluateExpressionAsync(rule_context_transform_label, expr_transform_label))?.ToString() ?? option.Title;
                        option = Option.From(option.Key, new_label);
                        return option;
                    })
                    .ToArrayAsync();
                });
            }

            // The selected key is read from the row on each call, so the shown selection follows
            // the row's current value.
            this.Source = OptionSource.Create(() => options, () => (OptionKey)_row.GetString(_field));

            this.OptionSelectedCommand = new AsyncCommand<OptionSelectedEventArgs>(async e =>
            {
                await _setValueAsync(_field, (string)e.NewOptionKey);
            });

            this.NothingSelectedCommand = new AsyncCommand<OptionSelectedEventArgs>(async e =>
            {
                // Clearing the selection stores an empty string rather than null.
                await _setValueAsync(_field, string.Empty);
            });
        }

        private async Task _setValueAsync(IField field, string value)
        {
            _row.SetString(field, value);
            // Rules are reapplied only after the row is updated, so they see the new value.
            await _view_collection.TriggerApplyRulesAsync();
        }

        int? IFormDataControl.GetDataCellWidth() => null;

        Task IFormDataControl.InitializeAsync() => Task.CompletedTask;

        async Task IFormDataControl.LoadAsync()
        {
            // Yielding first lets LoadAsync return to its caller before the list and the rule
            // evaluation work begins.
            await Task.Yield();
            await _updateControlsAsync();
        }

        Task IFormDataControl.AfterAppliedRulesAsync() => Task.CompletedTask;
    }
}
