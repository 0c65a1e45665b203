/*
 * Shows a bottom-placed dialog that renders a ticket form for one issue and transition, then
 * submits through SubmitCommand. The constructor queries the form's data, tab and block records
 * for the issue's server. Initialization renders the field cells, starts each data control loading
 * in the background, and finally adds a spacer and an OK button. The dialog serves as the rule
 * executor for the rendered controls: every expression is evaluated in a fresh context that
 * carries the issue. Pending loads are awaited both when the dialog disappears and before a
 * submit.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

using ALVITIA.Standard;
using ALVITIA.Forms;
using ALVITIA.Framework;
using ALVITIA.Models;
using ALVITIA.Expressions;
using ALVITIA.Forms.Properties;

using Xamarin.Forms;

namespace ALVITIA.Retail
{
    /// <summary>
    /// Holds a transition, its original issue, the linked issues and the unchecked issues, plus a
    /// settable flag for the next validation attempt.
    /// </summary>
    internal sealed class TicketTransitionCheckForLinkedIssues
    {
        public readonly TicketTransitionModel Transition;
        public readonly TicketIssueModel OriginalIssue;
        public readonly ImmutableArray<TicketIssueModel> LinkedIssues;
        public readonly ImmutableArray<TicketIssueModel> UncheckedIssues;

        public bool AfterNextValidationAttemptTransition { get; set; }

        public TicketTransitionCheckForLinkedIssues(TicketTransitionModel transition, TicketIssueModel original_issue, ImmutableArray<TicketIssueModel> linked_issue, ImmutableArray<TicketIssueModel> unchecked_issues)
        {
            Transition = transition;
            OriginalIssue = original_issue;
            LinkedIssues = linked_issue;
            UncheckedIssues = unchecked_issues;
        }
    }

    public sealed class TicketIssueFormDialog : DialogControl, IPermissionsDisable, IFormRuleViewCollection, IFormRuleExecutor
    {
        readonly ShopModel _shop;
        readonly TicketIssueModel _issue;
        readonly TicketTransitionModel _transition;
        readonly TicketFormModel _form;
        readonly ImmutableArray<TicketFormDataModel> _form_datas;
        readonly ImmutableArray<TicketFormTabModel> _form_tabs;
        readonly ImmutableArray<TicketFormBlockModel> _form_blocks;

        /// <summary>
        /// Has one entry per rendered field, followed by the spacer and button entries added in
        /// _renderButtonsAsync.
        /// </summary>
        readonly List<FormControlInfo> _form_control_infos = new List<FormControlInfo>();
        readonly ResponsiveTable _layout;

        readonly TicketRuleContext _rule_context;
        /// <summary>
        /// Holds the LoadAsync tasks started for data controls, which FinishPendingTasksAsync
        /// drains.
        /// </summary>
        readonly AtomicArray<Task> _pending_tasks = new AtomicArray<Task>();

        /// <summary>
        /// Run after the dialog closes when OK is clicked, so it must be assigned before that
        /// point.
        /// </summary>
        public AsyncCommand SubmitCommand;

        public TicketIssueFormDialog(IWindowContext window_context, ShopModel shop, TicketIssueModel issue, TicketTransitionModel transition, TicketFormModel form)
            :
            base(window_context, transition.ticket_transition_button_text)
        {
            this.DialogPlacement = DialogPlacement.Bottom;

            _shop = shop;
            _issue = issue;
            _transition = transition;
            _form = form;
            // All three queries filter by this form's id and by the issue's server_id, so records
            // from other servers are excluded.
            _form_datas = base.Wrapper.Get<TicketFormDataService>().GetBy(tfd => tfd.ticket_form_data_ticket_form_id == _form.id && tfd.server_id == issue.server_id).ToImmutableArray();
            _form_tabs = base.Wrapper.Get<TicketFormTabService>().GetBy(tfd => tfd.ticket_form_tab_ticket_form_id == _form.id && tfd.server_id == issue.server_id).ToImmutableArray();
            _form_blocks = base.Wrapper.Get<TicketFormBlockService>().GetBy(tfd => tfd.ticket_form_block_ticket_form_id == _form.id && tfd.server_id == issue.server_id).ToImmutableArray();
            _layout = new ResponsiveTable(_window_context) { Padding = new Thickness(10.0), Spacing = 10.0 };
            _rule_context = new TicketRuleContext(window_context.Wrapper, _window_context, shop.server_id, default, issue);
            var scroll_view = new ScrollView { Content = _layout };
            this.Content = scroll_view;

            // Background loads are awaited before the dialog finishes disappearing.
            this.Disappearing.Add(0, async () =>
            {
                await FinishPendingTasksAsync();
            });
        }

        protected override async Task WhenInitializingAsync()
        {
            await base.WhenInitializingAsync();
            // Fields are rendered before buttons, so the spacer and OK button end up after all
            // field cells in the layout.
            await _renderFieldsAsync();
            await _renderButtonsAsync();
        }

        public override bool HasDialogToolbar() => true;

        async Task _renderFieldsAsync()
        {
            // With no form data, a message naming the form id and title is shown and no fields are
            // rendered. Initialization still goes on to add the OK button.
            if (_form_datas.Length == 0)
            {
                Dialogs.OpenMessageBox(_window_context, TranslationExtensions.Translate("#form doesnt have any form datas: ") + String.Format("#{0} '{1}'", _form.id, _form.ticket_form_title));
                return;
            }

            // Passing this lets the rendered controls trigger rule application and evaluate
            // expressions through this dialog.
            foreach (var info in await FormExtensions.RenderAsync(_window_context, _issue, _form_datas, _form_blocks, _form_tabs, this))
            {
                _form_control_infos.Add(info);

                // Infos without a Cell are still recorded for rules and loading but add nothing to
                // the layout.
                if (info.Cell != null)
                {
                    _layout.Add(info.Cell);
                }
            }

            foreach (var info in _form_control_infos)
            {
                // Loads are started only after every info is recorded, and they are not awaited
                // here.
                if (info.View is IFormDataControl control) _pending_tasks.Add(control.LoadAsync());
            }
        }

        public async Task FinishPendingTasksAsync()
        {
            // Each task is awaited and then removed, so a later call skips it. If a task throws,
            // the loop stops and the remaining tasks stay in the array.
            foreach (var pending_task in _pending_tasks)
            {
                await pending_task;
                _pending_tasks.Remove(pending_task);
            }
        }

        async Task _applyRulesAsync()
        {
            var tasks = new List<Task>();

            foreach (var form_control_info in _form_control_infos)
            {
                // Entries without a rule function, such as the spacer and the button, are skipped.
                var func = form_control_info.ApplyRulesFunc;

                if (func != null)
                {
                    tasks.Add(func());
                }
            }

            // All rule functions run concurrently. WhenAll waits for every one and rethrows if any
            // of them faults.
            await Task.WhenAll(tasks.ToArray());
        }
        async Task IFormRuleViewCollection.TriggerApplyRulesAsync()
        {
            await _applyRulesAsync();
        }

        async Task<bool> IFormRuleExecutor.ExecuteRuleAsync(IExpression rule, bool default_value, ExpressionSource caller, Action<IExpressionContext> context_func)
        {
            // A null rule returns default_value without any evaluation.
            if (rule == null) return default_value;
            return ExpressionHelper.ToBool(await ExpressionInterpreter.EvaluateExpressionAsync(_makeNewContext(caller, context_func), rule));
        }

        async Task<string> IFormRuleExecutor.ExecuteRuleAsync(IExpression rule, string default_value, ExpressionSource caller, Action<IExpressionContext> context_func)
        {
            if (rule == null) return default_value;
            return ExpressionHelper.ToString(await ExpressionInterpreter.EvaluateExpressionAsync(_makeNewContext(caller, context_func), rule));
        }

        IExpressionContext _makeNewContext(ExpressionSource caller, Action<IExpressionContext> context_func)
        {
            // Each evaluation gets its own context, so variables set by one caller do not leak
            // into another.
            var context = _rule_context.CreateNewContext(caller);
            context.SetVariable("issue", _issue);
            // This runs after "issue" is set, so a caller can add variables or override "issue".
            context_func?.Invoke(context);
            return context;
        }

        async Task _renderButtonsAsync()
        {
            {
                // An empty header cell acts as a spacer above the OK button.
                var cell = new ResponsiveHeaderCell(_window_context) { Text = "" };
                _layout.Add(cell);
                _form_control_infos.Add(new FormControlInfo { Cell = cell });
            }

            {
                // The StyleId carries the transition id, which gives each transition's button a
                // distinct identifier.
                var button = new TextButton(_window_context) { StyleId = "form_button_transition_" + _transition.id, Text = "OK", HorizontalOptions = LayoutOptions.FillAndExpand, ColorType = ColorType.Accent, ClickedCommand = new Command(async () =>
                {
                    // Order matters: pending loads complete first, then the dialog closes, and
                    // only then is the submit command executed.
                    await FinishPendingTasksAsync();
                    await CloseDialogAsync();
                    await SubmitCommand.ExecuteAsync();
                }) };
                _layout.Add(new ResponsiveDataCell(_window_context) { Content = button });
                _form_control_infos.Add(new FormControlInfo { View = button });
            }
        }
    }
}
