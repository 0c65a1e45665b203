/*
 * Dropdown-with-other variant of the list field control: it reads options from a cached common
 * list named by the field's source and filters and relabels them with expressions. It stores the
 * selected key on the row and then triggers a rule refresh. LoadAsync yields and then calls
 * _updateControlsAsync, which sets the option source and the selection commands. _setValueAsync
 * handles every change, and it writes to the row before reapplying rules. Unlike
 * FormDataDropdownListControl, the constructor leaves SelectDialogEnabled untouched.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using ALVITIA.Expressions;
using ALVITIA.Forms;
using ALVITIA.Framework;
using ALVITIA.Models;
using Xamarin.Forms;

namespace ALVITIA.Retail
{
    public class FormDataDropdownListWithOtherControl : SelectBoxWithOther, IPermissionsDisable, IFormDataControl
    {
        private readonly IFormEntity _row;
        private readonly IFormData _form_data;
        private readonly IField _field;
        private readonly IFormRuleViewCollection _view_collection;

        /// <summary>
        /// Static per-class cache keyed by field source, so controls that show the same source
        /// share one LazyCommonList.
        /// </summary>
        static readonly Dictionary<string, LazyCommonList> _lists = new Dictionary<string, LazyCommonList>();

        public FormDataDropdownListWithOtherControl(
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
        }

        private async Task _updateControlsAsync()
        {
            if (!_lists.TryGetValue(_field.field_source, out var list))
            {
                list = _lists[_field.field_source] = new LazyCommonList(_wrapper, _field.field_source, CommonListOrder.VALUE);
            }

            // Each list entry becomes an Option, with the tuple's Key as the option key and its
            // Value as the title.
            var options = list.Select(tuple => Option.From(tuple.Key, tuple.Value));

            var option_filter_rule = _form_data.GetOptionFilterRule();

            if (option_filter_rule != null)
            {
                await Task.Run(async () =>
                {
                    options = await options.WhereAsync(async option =>
                    {
                        // A fresh context per option keeps each evaluation's "key" and "label"
                        // variables separate.
                        var rule_context = _row.NewRuleContext(new ExpressionSource
                        {
                            WindowContext = _window_context,
                            CodeTableName = _form_data.Table?.TableName,
                            CodeColumnName = nameof(_form_data.GetOptionFilterRule),
                            CodeEntityId = _form_data.form_data_id,
                        });

                        rule_context.SetVariable("key", (string)option.Key);
                        rule_context.SetVariable("label", option.Title);

                        // Options whose rule result does not convert to true are dropped before
                        // any label transform runs.
                        return ExpressionHelper.ToBool(await ExpressionInterpreter.EvaluateExpressionAsync(rule_context, option_filter_rule));
                    })
                    .ToArrayAsync();
                });
            }

            var transform_rule_label = _field.field_source_transform_label_code;

            if (transform_rule_label != null)
            {
                await Task.Run(async () =>
                {
                    // One context serves all options, and its variables are reassigned before each
                    // evaluation.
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
                        // A null expression result keeps the original title.
                        var new_label = (await ExpressionInterpreter.EvaluateExpressionAsync(rule_context_transform_label, transform_rule_label))?.ToString() ?? option.Title;
                        option = Option.From(option.Key, new_label);
                        return option;
                    })
                    .ToArrayAsync();
                });
            }

            // The options lambda returns the final sequence, and the selected key is read back
            // from the row field on each call.
            this.Source = OptionSource.Create(() => options, () => (OptionKey)_row.GetString(_field));

            this.OptionSelectedCommand = new AsyncCommand<OptionSelectedEventArgs>(async e =>
            {
                await _setValueAsync(_field, (string)e.NewOptionKey);
            });

            this.NothingSelectedCommand = new AsyncCommand<OptionSelectedEventArgs>(async e =>
            {
                // An empty selection is stored as an empty string.
                await _setValueAsync(_field, string.Empty);
            });
        }

        private async Task _setValueAsync(IField field, string value)
        {
            _row.SetString(field, value);
            // The row is written before the rules are reapplied, so rule evaluation sees the new
            // value.
            await _view_collection.TriggerApplyRulesAsync();
        }

        int? IFormDataControl.GetDataCellWidth() => null;

        Task IFormDataControl.InitializeAsync() => Task.CompletedTask;

        async Task IFormDataControl.LoadAsync()
        {
            // Yield lets the loader continue before the option building starts.
            await Task.Yield();
            await _updateControlsAsync();
        }

        Task IFormDataControl.AfterAppliedRulesAsync() => Task.CompletedTask;
    }
}
