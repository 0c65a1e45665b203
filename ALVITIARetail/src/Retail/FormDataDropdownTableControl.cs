/*
 * Shows a dropdown of rows produced by a field's source expression, with an optional
 * barcode-scanner button beside it, and writes the chosen key back into the form row. LoadAsync
 * yields and then calls _updateControlsAsync, which evaluates the source expression (through
 * FormDataCacheService unless a reload is flagged), optionally transforms each row and its label,
 * filters it with the form data's option filter, and hands the resulting options to the SelectBox.
 * Selecting, clearing, scanning or saving a new entry all write the field through _setValueAsync,
 * which makes the view collection reapply its rules. The _reload_rows flag is shared between the
 * new-entry save callback and the next update, and LayoutChildren places the select box and a
 * square button on one row.
 */
using ALVITIA.Barcode;
using ALVITIA.DatabaseSchema;
using ALVITIA.Expressions;
using ALVITIA.Forms;
using ALVITIA.Framework;
using ALVITIA.Logging;
using ALVITIA.Models;
using ALVITIA.Standard;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace ALVITIA.Retail
{
    public class FormDataDropdownTableControl : Layout<View>, IFormDataControl, IPermissionsDisable
    {
        private readonly IWindowContext _window_context;
        private readonly Wrapper _wrapper;
        private readonly IFormEntity _row;
        private readonly IFormData _form_data;
        private readonly IField _field;
        private readonly IFormRuleViewCollection _view_collection;

        private readonly SelectBox _selectbox;
        private readonly IconButton _icon_barcode;

        public FormDataDropdownTableControl(IWindowContext window_context, IFormEntity row, IFormData form_data, IField field, IFormRuleViewCollection view_collection)
        {
            _window_context = window_context;
            _wrapper = window_context.Wrapper;
            _row = row;
            _form_data = form_data;
            _field = field;
            _view_collection = view_collection;

            // The field name doubles as the view's StyleId, so each instance is tagged with the
            // field it edits.
            this.StyleId = field.field_name;

            _selectbox = new SelectBox(window_context)
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                SelectDialogEnabled = true,
            };
            // The button is drawn as a square whose side equals the control's height (see
            // LayoutChildren); its visibility and click command are set later in
            // _updateControlsAsync, not here.
            _icon_barcode = new IconButton(window_context, true)
            {
                SizeRequest = 36,
                Rotation = 90,
                FontIcon = AssetsSyvonex.FONT_ICON_FORMAT_ALIGN_LEFT_BLACK,
                BackgroundColorNormal = AppStyle.PageBackgroundColor,
            };

            // LayoutChildren recognises the select box by reference and treats every other visible
            // child as a button, so adding further children changes the button placement.
            Children.Add(_selectbox);
            Children.Add(_icon_barcode);
        }

        private static readonly Dictionary<string, LazyCommonList> _lists = new Dictionary<string, LazyCommonList>();

        /// <summary>
        /// Set to true only by the save callback of a new-entry edit page; the next update reads
        /// and clears it, so exactly one update bypasses the cache.
        /// </summary>
        private bool _reload_rows;

        /// <summary>
        /// Rebuilds the option list and rewires every select-box and scanner command on each call;
        /// it runs on load, after a new entry is saved and after a barcode scan, and
        /// lifecycle_event becomes part of the cache key.
        /// </summary>
        private async Task _updateControlsAsync(Identifier lifecycle_event)
        {
            // Walk through each option.

            string field_source_id = _field.field_source ?? "field_source_missing()";
            // The flag is copied before it is cleared so the background task below sees the
            // requested value while later updates fall back to the cache.
            bool reload_rows = _reload_rows;
            _reload_rows = false;
            // Resolved from the type of the first Model row; if no row is a Model it stays null
            // and the new-entry command is never wired.
            IService? service = null;
            var options = new List<Option>();

            var expr_transform_row = _field.field_source_transform_row_code;
            var rule_context_source = _row.NewRuleContext(new ExpressionSource
            {
                WindowContext = _window_context,
                CodeTableName = _field.Table?.TableName,
                CodeColumnName = nameof(IField.field_source),
                CodeEntityId = _field.field_id,
            });

            Stopwatch sw_rows = Stopwatch.StartNew();

            // Source evaluation runs on a background task; only the values of the dictionary built
            // from the expression result are kept, so its keys are discarded.
            object[] field_source_data = await Task.Run(async () =>
            {
                FormDataCacheService cache = _wrapper.Get<FormDataCacheService>();

                // A refresh after a new entry is saved fetches the rows afresh.
                if (reload_rows)
                {
                    // A forced reload evaluates the expression directly and does not pass the
                    // result through the cache.
                    return ExpressionHelper
                        .ToDictionary(await ExpressionInterpreter
                        .EvaluateCodeAsync(rule_context_source, field_source_id))
                        .Values
                        .ToArray();
                }

                // The lifecycle event is part of the key, so load and scan refreshes cache their
                // rows separately, while a repeat of the same event reuses the cached rows.
                string key = FormDataCacheKey.Build(
                    _field,
                    _form_data,
                    _row,
                    lifecycle_event,
                    field_source_id);

                // The factory lambda evaluates the source exactly like the reload branch, so the
                // only difference between the branches is whether the cache is involved.
                return await cache.CacheAsync(
                    key,
                    async () => ExpressionHelper
                        .ToDictionary(await ExpressionInterpreter
                        .EvaluateCodeAsync(rule_context_source, field_source_id))
                        .Values
                        .ToArray());
            });

            sw_rows.Stop();

            // Each rule context is created once per update and reused for every row, with its
            // variables overwritten per row through SetVariable.
            var rule_context_transform_model = _row.NewRuleContext(new ExpressionSource
            {
                WindowContext = _window_context,
                CodeTableName = _field.Table?.TableName,
                CodeColumnName = nameof(IField.field_source_transform_row_code),
                CodeEntityId = _field.field_id,
            });

            // The option filter belongs to the form data rather than the field, so its context
            // names the form data's table and id as the code source.
            var expr_option_filter = _form_data.GetOptionFilterRule();
            var rule_context_option_filter = _row.NewRuleContext(new ExpressionSource
            {
                WindowContext = _window_context,
                CodeTableName = _form_data.Table?.TableName,
                CodeColumnName = nameof(IFormData.GetOptionFilterRule),
                CodeEntityId = _form_data.form_data_id,
            });

            var expr_transform_label = _field.field_source_transform_label_code;
            var rule_context_transform_label = _row.NewRuleContext(new ExpressionSource
            {
                WindowContext = _window_context,
                CodeTableName = _field.Table?.TableName,
                CodeColumnName = nameof(IField.field_source_transform_label_code),
                CodeEntityId = _field.field_id,
            });

            var expr_barcode_getby = _field.field_barcode_scanner_getrow_code;
            var rule_context_barcode_getrow = _row.NewRuleContext(new ExpressionSource
            {
                WindowContext = _window_context,
                CodeTableName = _field.Table?.TableName,
                CodeColumnName = nameof(IField.field_barcode_scanner_getrow_code),
                CodeEntityId = _field.field_id,
            });

            Stopwatch sw_options = Stopwatch.StartNew();

            // Rows are processed one at a time inside a single task, so options is only appended
            // to sequentially and is read by the select box only after this await completes.
            await Task.Run(async () =>
            {
                foreach (object obj in field_source_data)
                {
                    // Items that are not Model instances are skipped and produce no option.
                    if (obj is Model row)
                    {
                        // Only the first Model row decides the service; later rows of other types
                        // do not change it.
                        if (service is null)
                        {
                            service = 
                                Tables
                                .GetService(row.GetType())?
                                .Invoke(_wrapper);
                        }

                        if (!(expr_transform_row is null))
                        {
                            rule_context_transform_model.SetVariable("row", row);

                            // If the transform returns anything that is not a Model, including
                            // null, the original row is kept.
                            if (await ExpressionInterpreter.EvaluateExpressionAsync(
                                rule_context_transform_model,
                                expr_transform_row) is Model row2)
                            {
                                row = row2;
                            }
                        }

                        // This value is always replaced by one of the two branches below.
                        Option option = Table.ToOptionLong(row);

                        if (!(expr_transform_label is null))
                        {
                            // The label transform sees the row id as a string key, the default
                            // long label, and the possibly transformed row.
                            OptionKey key = (OptionKey)row.id;
                            rule_context_transform_label.SetVariable("key", (string)key);
                            rule_context_transform_label.SetVariable("label", option.Title);
                            rule_context_transform_label.SetVariable("row", row);

                            // A null result falls back to the row's long label with "null" as its
                            // default text.
                            string title = (await ExpressionInterpreter.EvaluateExpressionAsync(
                                rule_context_transform_label,
                                expr_transform_label))?.ToString() ?? Table.ToLabelLong(row, "null");

                            option = Option.From((OptionKey)row.id, title);
                        }
                        else
                        {
                            option = Table.ToOptionLong(row);
                        }

                        bool use_cell_layout = _field.field_use_app_cell_layout;

                        // Evaluate option filter.
                        bool filter_result = true;

                        // The filter runs after both transforms, so it sees the same row, key and
                        // label the user would see; without a filter expression every option is
                        // kept.
                        if (!(expr_option_filter is null))
                        {
                            rule_context_option_filter.SetVariable("row", row);
                            rule_context_option_filter.SetVariable("key", option.Key.Value);
                            rule_context_option_filter.SetVariable("label", option.Title);

                            // The result is coerced with ExpressionHelper.ToBool, and an option is
                            // dropped only when that gives false.
                            filter_result = ExpressionHelper.ToBool(await ExpressionInterpreter.EvaluateExpressionAsync(
                                rule_context_option_filter,
                                expr_option_filter));
                        }

                        if (filter_result)
                        {
                            options.Add(option);
                        }
                    }
                }
            });

            sw_options.Stop();

            // Row fetching and option building are timed separately, so a slow source expression
            // can be told apart from slow transforms or filters.
            Log.Information($"Table-based dropdown: field name = {_field.field_name}, field source code = '{field_source_id}', duration for fetching rows = {sw_rows.ElapsedMilliseconds} ms, duration for determining options = {sw_options.ElapsedMilliseconds} ms");

            // The new-entry item is offered only when the form data enables it and the row service
            // can build edit pages.
            if (_form_data.form_data_has_new_entry != 0)
            {
                if (service is IModelEditPageFactory factory)
                {
                    // A null text from the factory is replaced with an empty string.
                    _selectbox.NewEntryText = factory.GetNewEntryText() ?? "";

                    _selectbox.NewSelectedCommand =
                        new AsyncCommand<OptionSelectedEventArgs>(async e =>
                        {
                            // The field_source3 code is evaluated with an empty "data" dictionary,
                            // and its result tells the factory which edit page to build.
                            string field_source3_code = _field.field_source3 ?? "field_source3_missing()";

                            var rule_context_source3 = _row.NewRuleContext(new ExpressionSource
                            {
                                WindowContext = _window_context,
                                CodeTableName = _field.Table?.TableName,
                                CodeColumnName = nameof(IField.field_source3),
                                CodeEntityId = _field.field_id,
                            });

                            rule_context_source3.SetVariable("data", new ExpressionDictionary());

                            object result = await ExpressionInterpreter.EvaluateCodeAsync(
                                rule_context_source3,
                                field_source3_code);

                            // The page is created for the current row's server and shop ids.
                            EditPage? page = factory.GetEditPage(
                                _window_context,
                                _row.server_id,
                                _row.shop_id,
                                result);

                            if (!(page is null))
                            {
                                page.SavedCommand =
                                    new AsyncCommand<EditPageSavedEventArgs<object>>(async e2 =>
                                    {
                                        // When the saved row is an IModel, its id becomes the
                                        // field's value before the options are rebuilt.
                                        if (e2.SavedRow is IModel saved_model)
                                        {
                                            await _setValueAsync(
                                                _field,
                                                saved_model.id.ToString());
                                        }

                                        // Needed for relation fields.
                                        // Maybe only needed for 'dropdown table control'.
                                        _reload_rows = true;
                                        // The reload flag is set before this call so the refreshed
                                        // list is fetched afresh and includes the new row instead
                                        // of the cached list.
                                        await _updateControlsAsync(nameof(_selectbox.NewSelectedCommand));

                                        // Clearing the command lets this callback act once per
                                        // opened page.
                                        page.SavedCommand = null;
                                    });

                                await _window_context.GetNavigation().NavigateToAsync(
                                    page,
                                    NavigationFlags.None);
                            }
                            else
                            {
                                // Without an edit page nothing is navigated; the problem is logged
                                // and shown to the user with the debug-formatted expression
                                // result.
                                Log.Fatal(
                                    "No edit page was found for result" +
                                    " of field_source3 expression: " +
                                    ExpressionHelper.FormatForDebugOutput(result));

                                Dialogs.OpenMessageBox(
                                    _window_context,
                                    "No edit page was found for result" +
                                    " of field_source3 expression: " +
                                    ExpressionHelper.FormatForDebugOutput(result));
                            }
                        });
                }
            }

            // Both lambdas are closures: the option list is fixed for this update, while the
            // selected key is read from the row each time, so it reflects later writes by
            // _setValueAsync.
            _selectbox.Source =
                OptionSource.Create(
                    () => options,
                    () => (OptionKey)_row.GetString(_field));

            // The chosen option's key is stored as a string in the row's field.
            _selectbox.OptionSelectedCommand =
                new Command<OptionSelectedEventArgs>(async e =>
                {
                    await _setValueAsync(_field, (string)e.NewOptionKey);
                });

            // Clearing the selection stores an empty string rather than null.
            _selectbox.NothingSelectedCommand =
                new Command<OptionSelectedEventArgs>(async e =>
                {
                    await _setValueAsync(_field, string.Empty);
                });

            // Init barcode scanner button.

            ALVITIA.Forms.Properties.DeclarationScope.IsVisible[_icon_barcode] = _field.field_has_barcode_scanner;

            // The scanner button's visibility follows the same flag, and its click command is
            // wired only when scanning is enabled.
            if (_field.field_has_barcode_scanner)
            {
                _icon_barcode.ClickedCommand =
                    new Command(() =>
                    {
                        BarcodeScannerDialog.OpenScanner(
                            _window_context,
                            async result =>
                            {
                                try
                                {
                                    // A missing scan result is treated as an empty barcode.
                                    string barcode = result?.Text ?? string.Empty;

                                    // An EAN-13 code is rejected with a message and leaves the
                                    // field unchanged.
                                    if (EAN_13.IsValid(barcode))
                                    {
                                        Dialogs.OpenMessageBox(
                                            _window_context,
                                            "#the scanned barcode is ean please scan serial number.");

                                        return;
                                    }

                                    // With a get-row expression the barcode is passed in as the
                                    // "barcode" variable and the result, converted to a string, is
                                    // stored; otherwise the raw barcode itself is stored.
                                    if (!(expr_barcode_getby is null))
                                    {
                                        rule_context_barcode_getrow.SetVariable("barcode", barcode);

                                        object value = await ExpressionInterpreter
                                            .EvaluateExpressionAsync(
                                            rule_context_barcode_getrow,
                                            expr_barcode_getby);

                                        await _setValueAsync(
                                            _field,
                                            ExpressionHelper.ToString(value));
                                    }
                                    else
                                    {
                                        await _setValueAsync(_field, barcode);
                                    }

                                    // The refresh uses its own event name, so scan-triggered
                                    // refreshes get a cache key separate from the load.
                                    await _updateControlsAsync(
                                        nameof(
                                            BarcodeScannerDialog));
                                }
                                catch (Exception ex)
                                {
                                    // Any failure in the scan handling shows the translated
                                    // message followed by the exception text, and is logged.
                                    Dialogs.OpenMessageBox(
                                        _window_context,
                                        TranslationExtensions.Translate("#barcode scanning failed try again later") +
                                        "\n\n" +
                                        ex?.ToString());

                                    Log.Error(ex);
                                }
                            },
                            false,
                            null);
                    });
            }
        }

        /// <summary>
        /// Regions are relative to this layout's origin. Buttons are squares of the control's
        /// height, separated from the select box by 10 units; for example width 300, height 36 with
        /// a scanner gives a select box 254 wide and a button at x = 300 - 36 = 264, leaving a
        /// 10-unit gap.
        /// </summary>
        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            double button_width = height; // Column width == row height.
            double button_height = height;

            int index = 0;

            // The button count comes from the field flag, which matches the button's visibility
            // set during update; with no scanner the select box takes the full width.
            int barcode_buttons =
                _field.field_has_barcode_scanner ? 1 : 0;

            foreach (View child in
                Children
                .Where(c => c.IsVisible))
            {
                if (child == _selectbox)
                {
                    Rectangle region = new Rectangle(
                        0,
                        0,
                        width - barcode_buttons * (button_width + 10),
                        button_height);

                    child.Layout(region);
                }
                else
                {
                    // For the single scanner button (barcode_buttons 1, index 0) the gap term is
                    // zero and the button sits flush with the right edge.
                    Rectangle button_region = new Rectangle(
                        width - (barcode_buttons - index) * button_width - (barcode_buttons - index - 1) * 10,
                        0,
                        button_width,
                        button_height);

                    child.Layout(button_region);

                    index++;
                }
            }
        }

        /// <summary>
        /// Every value path (selection, clearing, scanning, new entry) goes through here, so rules
        /// are reapplied after each write.
        /// </summary>
        private async Task _setValueAsync(IField field, string value)
        {
            _row.SetString(field, value);

            await _view_collection.TriggerApplyRulesAsync();
        }

        /// <summary>
        /// In list cells the form data's title is paired with the raw stored string, which is the
        /// option key rather than its label; no expression is evaluated here.
        /// </summary>
        public static async Task<(string title, string value)> RenderInListCellAsync(
            IFormEntity row,
            IFormData form_data,
            IField field,
            IFormRuleExecutor executor)
        {
            return (form_data.form_data_title, row.GetString(field));
        }

        /// <summary>
        /// Null means this control requests no specific cell width.
        /// </summary>
        Nullable<int> IFormDataControl.GetDataCellWidth() { return null; }
        Task IFormDataControl.InitializeAsync() { return Task.CompletedTask; }

        async Task IFormDataControl.LoadAsync()
        {
            // Yield to allow constructor to prepare controls.
            await Task.Yield();

            // The load uses its own event name as the cache key component, separate from scan and
            // new-entry refreshes.
            await _updateControlsAsync(nameof(IFormDataControl.LoadAsync));
        }

        /// <summary>
        /// Nothing is rebuilt after rules are applied; options change only through the explicit
        /// refresh paths above.
        /// </summary>
        Task IFormDataControl.AfterAppliedRulesAsync() { return Task.CompletedTask; }
    }
}
