/*
 * Shows, as read-only text, the result of the rule expression stored in a field's field_source.
 * The constructor parses that expression once. LoadAsync and AfterAppliedRulesAsync then run it
 * through the view collection and show its output. Output that contains '<' is displayed as Html.
 * The static RenderInListCellAsync repeats the parse and run without a window, giving a label and
 * value for a list cell.
 */
using System;
using System.Threading.Tasks;
using ALVITIA.DeviceInformation;
using ALVITIA.Expressions;
using ALVITIA.Framework;
using ALVITIA.Models;
using Xamarin.Forms;

namespace ALVITIA.Retail
{
    public class FormDataRuleResultControl : Forms.TextControl, Forms.IPermissionsDisable, IFormDataControl
    {
        private readonly IFormEntity _row;
        private readonly IFormData _form_data;
        private readonly IField _field;
        private readonly IExpression _rule;
        private readonly IFormRuleViewCollection _view_collection;

        public FormDataRuleResultControl(Forms.IWindowContext window_context, IFormEntity row, IFormData form_data, IField field, IFormRuleViewCollection view_collection)
            : base(window_context)
        {
            _row = row;
            _form_data = form_data;
            _field = field;

            // If field_source is empty or parsing does not yield an IExpression, _rule is set to
            // null and the same null is passed to ExecuteRuleAsync later.
            if (!(ExpressionParser.IsNotEmpty(_field.field_source, out string code) && _form_data.ParseCode(code, new ExpressionSource
            {
                WindowContext = _window_context,
                CodeTableName = _field.Table?.TableName,
                CodeColumnName = "field_source",
                CodeEntityId = field.field_id,
                ClassName = GetType().Name
            }) is IExpression rule))
            {
                rule = null;
            }
            _rule = rule;
            _view_collection = view_collection;
            StyleId = field.field_name;
        }

        Task IFormDataControl.InitializeAsync()
        {
            // Long rule results wrap onto several lines rather than running past the cell.
            LineBreakMode = LineBreakMode.WordWrap;
            return Task.CompletedTask;
        }

        async Task IFormDataControl.LoadAsync()
        {
            // Yield makes the rest of LoadAsync run as a continuation, so the caller gets a
            // pending task back before the rule runs.
            await Task.Yield();
            var text = await _view_collection.ExecuteRuleAsync(_rule, string.Empty, new ExpressionSource
            {
                WindowContext = _window_context,
                CodeTableName = _field.Table?.TableName,
                CodeColumnName = "field_source",
                CodeEntityId = _field.field_id,
                ClassName = GetType().Name,
                FormElementName = nameof(FormDataRuleResultControl),
                FormEventName = "constructor"
            }) ?? string.Empty;
            // Any '<' switches to Html: "<b>5</b>" and "1 < 2" both become Html, while "5 > 2"
            // stays Default.
            MarkupLanguage = (text.Contains("<") ? Forms.MarkupLanguage.Html : Forms.MarkupLanguage.Default);
            Text = text;
        }

        async Task IFormDataControl.AfterAppliedRulesAsync()
        {
            // The rule runs inside the main thread call because its result is assigned straight to
            // Text and MarkupLanguage.
            await MainThread.Of(_wrapper).InvokeOnMainThreadAsync(async () =>
            {
                var text = await _view_collection.ExecuteRuleAsync(_rule, string.Empty, new ExpressionSource
                {
                    WindowContext = _window_context,
                    CodeTableName = _field.Table?.TableName,
                    CodeColumnName = "field_source",
                    CodeEntityId = _field.field_id,
                    ClassName = GetType().Name,
                    FormElementName = nameof(FormDataRuleResultControl),
                    FormEventName = nameof(IFormDataControl.AfterAppliedRulesAsync)
                }) ?? string.Empty;
                Text = text;
                MarkupLanguage = (text.Contains("<") ? MarkupLanguage.Html : MarkupLanguage.Default);
            });
        }

        int? IFormDataControl.GetDataCellWidth()
        {
            return null;
        }

        /// <summary>
        /// Needs no control instance: the parse and the run get a null WindowContext. The label is
        /// always the form's form_data_title. The data is empty when there is no expression or the
        /// rule returns null.
        /// </summary>
        public static async Task<(string label, string data)> RenderInListCellAsync(IFormEntity row, IFormData form_data, IField field, IFormRuleExecutor executor)
        {
            string label = form_data.form_data_title;
            string data_string = string.Empty;
            if (ExpressionParser.IsNotEmpty(field.field_source, out string code) && form_data.ParseCode(code, new ExpressionSource
            {
                WindowContext = null,
                CodeTableName = field.Table?.TableName,
                CodeColumnName = "field_source",
                CodeEntityId = field.field_id,
                ClassName = nameof(FormDataRuleResultControl),
                MethodName = nameof(RenderInListCellAsync)
            }) is IExpression expression)
            {
                data_string = await executor.ExecuteRuleAsync(expression, string.Empty, new ExpressionSource
                {
                    WindowContext = null,
                    CodeTableName = field.Table?.TableName,
                    CodeColumnName = "field_source",
                    CodeEntityId = field.field_id,
                    ClassName = nameof(FormDataRuleResultControl),
                    MethodName = nameof(RenderInListCellAsync)
                }) ?? string.Empty;
            }
            return (label, data_string);
        }
    }
}
