/*
 * Bottom-placed dialog that shows the input form attached to a request transition and submits it
 * when OK is pressed. The constructor reads the form's data fields, tabs and blocks for the
 * issue's server. Initialization renders them into a ResponsiveTable, then appends a header cell
 * and an OK button. Each rendered control's LoadAsync task is collected in _pending_tasks, and
 * both the OK button and the Disappearing callback wait for those tasks before continuing. Through
 * IFormRuleExecutor, controls evaluate rule expressions against a fresh context holding the issue;
 * through IFormRuleViewCollection, any control can make every control reapply its rules.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Collections.Immutable;
using Xamarin.Forms;
using ALVITIA.Architecture;
using ALVITIA.Expressions;
using ALVITIA.Forms;
using ALVITIA.Framework;
using ALVITIA.Models;
using ALVITIA.Standard;




namespace ALVITIA.Retail
{

    /// <summary>
    /// Holds a transition, the issue it started from, and its linked and unchecked issues; only
    /// AfterNextValidationAttemptTransition can change after construction.
    /// </summary>
    internal sealed class RequestTransitionCheckForLinkedIssues
    {
        public readonly RequestTransitionModel Transition;
        public readonly RequestIssueModel OriginalIssue;
        public readonly ImmutableArray<RequestIssueModel> LinkedIssues;
        public readonly ImmutableArray<RequestIssueModel> UncheckedIssues;
        public bool AfterNextValidationAttemptTransition { get; set; }

        public RequestTransitionCheckForLinkedIssues(RequestTransitionModel transition, RequestIssueModel original_issue, ImmutableArray<RequestIssueModel> linked_issue, ImmutableArray<RequestIssueModel> unchecked_issues)
        {
            Transition = transition;
            OriginalIssue = original_issue;
            LinkedIssues = linked_issue;
            UncheckedIssues = unchecked_issues;
        }
    }

    public sealed class RequestIssueFormDialog : DialogControl, IPermissionsDisable, IFormRuleViewCollection, IFormRuleExecutor
    {

        readonly ShopModel _shop;
        readonly RequestIssueModel _issue;
        readonly RequestTransitionModel _transition;

        readonly RequestFormModel _form;
        readonly ImmutableArray<RequestFormDataModel> _form_datas;
        readonly ImmutableArray<RequestFormTabModel> _form_tabs;
        readonly ImmutableArray<RequestFormBlockModel> _form_blocks;

        readonly ResponsiveTable _layout;
        readonly RequestRuleContext _rule_context;

        /// <summary>
        /// Every rendered field plus the header cell and OK button; rule application walks this
        /// list.
        /// </summary>
        readonly List<FormControlInfo> _form_control_infos = new List<FormControlInfo>();
        /// <summary>
        /// Load tasks started by _renderFieldsAsync that have not yet been awaited and removed.
        /// </summary>
        readonly AtomicArray<Task> _pending_tasks = new AtomicArray<Task>();

        /// <summary>
        /// Runs after the dialog closes on OK; whoever creates the dialog has to assign it before
        /// the button is clicked.
        /// </summary>
        public AsyncCommand SubmitCommand;

        public RequestIssueFormDialog(
            IWindowContext window_context,
            ShopModel shop,
            RequestIssueModel issue,
            RequestTransitionModel transition,
            RequestFormModel form
        )
            : base(window_context, transition.request_transition_button_text)
        {
            DialogPlacement = DialogPlacement.Bottom;

            _shop = shop;
            _issue = issue;
            _transition = transition;
            _form = form;
            // Form parts are matched on both the form id and the issue's server_id, so only rows
            // from the same server as the issue are used.
            _form_datas = Wrapper.Get<RequestFormDataService>()
                .GetBy(tfd => tfd.request_form_data_request_form_id == _form.id && tfd.server_id == issue.server_id)
                .ToImmutableArray();
            _form_tabs = Wrapper.Get<RequestFormTabService>()
                .GetBy(tfd => tfd.request_form_tab_request_form_id == _form.id && tfd.server_id == issue.server_id)
                .ToImmutableArray();
            _form_blocks = Wrapper.Get<RequestFormBlockService>()
                .GetBy(tfd => tfd.request_form_block_request_form_id == _form.id && tfd.server_id == issue.server_id)
                .ToImmutableArray();
            _layout = new ResponsiveTable(_window_context) { Padding = new Thickness(10d), Spacing = 10d };
            // The base rule context carries the shop's server_id and the issue; _makeNewContext
            // derives a separate context from it for each evaluation.
            _rule_context = new RequestRuleContext(_window_context.Wrapper, _window_context, shop.server_id, ExpressionSource.Unknown, issue);

            var scroll_view = new ScrollView { Content = _layout };
            base.Content = scroll_view;

            // Outstanding field loads are awaited when the dialog disappears, just as when OK is
            // pressed.
            Disappearing.Add(0, async () =>
            {
                await FinishPendingTasksAsync();
            });

        }

        protected override async Task WhenInitializingAsync()
        {
            await base.WhenInitializingAsync();
            // Fields are rendered first so the header cell and OK button end up at the bottom of
            // the layout.
            await _renderFieldsAsync();
            await _renderButtonsAsync();
        }

        public override bool HasDialogToolbar() => true;

        async Task _renderFieldsAsync()
        {

            // With no form data, the user is told and no fields are rendered or loaded, though
            // _renderButtonsAsync still adds the OK button afterwards.
            if (_form_datas.Length == 0)
            {
                Dialogs.OpenMessageBox(_window_context, $"{"#form doesnt have any form datas: ".Translate()}{$"#{_form.id} '{_form.request_form_title}'"}");
                return;
            }

            var form_infos = await FormExtensions.RenderAsync(
                _window_context,
                _issue,
                _form_datas,
                _form_blocks,
                _form_tabs,
                this
            );

            foreach (var form_info in form_infos)
            {
                _form_control_infos.Add(form_info);

                // Infos without a Cell stay in the list for rule application and loading but add
                // nothing to the layout.
                if (form_info.Cell != null)
                    _layout.Add(form_info.Cell);
            }

            // Loads start only after every info is in the list and are not awaited here, so
            // rendering returns at once while they run concurrently.
            foreach (var c in _form_control_infos)
                if (c.View is IFormDataControl v)
                    _pending_tasks.Add(v.LoadAsync());

        }

        public async Task FinishPendingTasksAsync()
        {
            // Each task is awaited in insertion order and removed once done, so a later call only
            // waits on tasks that were not yet removed.
            foreach (var pending_task in _pending_tasks)
            {
                await pending_task;
                _pending_tasks.Remove(pending_task);
            }
        }

        async Task _applyRulesAsync()
        {

            var tasks = new List<Task>();

            // Every control's rule function is started before any is awaited, so rules apply
            // concurrently; entries with a null ApplyRulesFunc are skipped.
            foreach (var ctrl in _form_control_infos)
            {
                var apply_rules = ctrl.ApplyRulesFunc;
                if (apply_rules != null)
                    tasks.Add(apply_rules());
            }

            await Task.WhenAll(tasks.ToArray());

        }

        async Task IFormRuleViewCollection.TriggerApplyRulesAsync()
        {
            await _applyRulesAsync();
        }

        async Task<bool> IFormRuleExecutor.ExecuteRuleAsync(IExpression rule, bool default_value, ExpressionSource caller, Action<IExpressionContext> context_func)
        {
            // A null rule is never evaluated; for example, a null rule with default_value true
            // yields true without calling the interpreter.
            if (rule == null)
                return default_value;
            else
                return ExpressionHelper.ToBool(await ExpressionInterpreter.EvaluateExpressionAsync(_makeNewContext(caller, context_func), rule));
        }

        async Task<string?> IFormRuleExecutor.ExecuteRuleAsync(IExpression rule, string? default_value, ExpressionSource caller, Action<IExpressionContext> context_func)
        {
            if (rule == null)
                return default_value;
            else
                return ExpressionHelper.ToString(await ExpressionInterpreter.EvaluateExpressionAsync(_makeNewContext(caller, context_func), rule));
        }

        IExpressionContext _makeNewContext(ExpressionSource caller, Action<IExpressionContext> context_func)
        {

            var new_context = _rule_context.CreateNewContext(caller);
            // The issue is set before context_func runs, so the callback can read it or replace it
            // with its own value.
            new_context.SetVariable((Identifier)"issue", _issue);

            if (context_func != null)
                context_func(new_context);

            return new_context;

        }

        async Task _renderButtonsAsync()
        {

            // An empty-text header cell separates the fields from the OK button.
            var cell = new ResponsiveHeaderCell(_window_context) { Text = "" };
            _layout.Add(cell);
            _form_control_infos.Add(new FormControlInfo { Cell = cell });

            var ok_view = new TextButton(_window_context)
            {
                StyleId = "form_button_transition_" + _transition.id.ToString(),
                Text = "OK",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                ColorType = ColorType.Secondary,
                ClickedCommand = new AsyncCommand(async () =>
                {
                    // Pending loads finish first, then the dialog closes, and only then does
                    // SubmitCommand run, so submission happens with the dialog already closed.
                    await FinishPendingTasksAsync();
                    await CloseDialogAsync();
                    await SubmitCommand.ExecuteAsync();
                })
            };
            _layout.Add(new ResponsiveDataCell(_window_context) { Content = ok_view });
            _form_control_infos.Add(new FormControlInfo { View = ok_view });

        }

    }
}
