/*
 * Builds an editable screen for one ticket issue as a responsive table. The sections are metadata
 * (linked issues, title, description, status, creation and modification, assignee), the fields of
 * the status's form, optional comments and photos, and an actions section with transition and save
 * buttons. FinishCreatingAsync must be awaited once after construction; it loads the form parts,
 * comments, files and transitions for the issue's server, renders the sections in order, and then
 * starts work that was deferred during rendering. Edits write straight into the issue model and
 * mark fields changed; TriggerSaveAsync syncs shared fields with linked issues, saves, and reruns
 * validation, whose result ResultValidatePageAsync shows as a changed-field count and uses to
 * continue a pending group transition. The saved hook and the group-transition check state live on
 * the container, which also loads and reloads issues.
 */
using ALVITIA.Framework;
using ALVITIA.Expressions;
using ALVITIA.Forms;
using ALVITIA.Forms.Properties;
using ALVITIA.Models;
using ALVITIA.DatabaseSchema;
using ALVITIA.Standard;
using Xamarin.Forms;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Threading.Tasks;

namespace ALVITIA.Retail
{
    /// <summary>
    /// Implements the permission, photo-row, rule-view-collection and rule-executor interfaces, so
    /// page validation, form rule evaluation and photo rows all call back into this one control.
    /// </summary>
    public sealed class TicketIssueControl : ALVITIA.Framework.ResponsiveTable, ALVITIA.Forms.IPermissionsDisable, IPhotoControlRowParent, ALVITIA.Expressions.IFormRuleViewCollection, ALVITIA.Expressions.IFormRuleExecutor
    {
        /// <summary>
        /// Stored on the container rather than here, so TriggerSaveAsync always invokes whatever
        /// hook the container currently holds.
        /// </summary>
        private AsyncCommand<TicketIssueModel> _handle_saved
        {
            get { return _container.HandleSaved; }
            set { _container.HandleSaved = value; }
        }

        /// <summary>
        /// Kept on the container, so the progress of a group transition is held by the object that
        /// loads each linked issue, not by this control; a transition button press resets it to
        /// null.
        /// </summary>
        private TicketTransitionCheckForLinkedIssues _transition_check_of_linked_issues
        {
            get { return _container.TransitionCheckForLinkedIssues; }
            set { _container.TransitionCheckForLinkedIssues = value; }
        }

        public bool CanAutoSave { get; set; }
        /// <summary>
        /// When set, the actions section shows a notice if no transition buttons qualify for the
        /// current status.
        /// </summary>
        public bool IsDebug { get; set; }
        public Func<TicketIssueControl, Task> ForceUpdateControlPermissionsHookAsync { get; set; }

        private readonly TicketIssueControlContainer _container;
        private readonly TicketIssueModel _issue;
        private readonly TicketStatusModel _status;
        private readonly TicketListTypeIssueModel _type_issue;
        private readonly TicketFormModel _form;
        /// <summary>
        /// Snapshots replaced wholesale in FinishCreatingAsync; form datas, tabs and blocks are all
        /// filtered to this form's id and the issue's server_id.
        /// </summary>
        private readonly AtomicArray<TicketFormDataModel> _form_datas = new AtomicArray<TicketFormDataModel>();
        private readonly AtomicArray<TicketFormTabModel> _form_tabs = new AtomicArray<TicketFormTabModel>();
        private readonly AtomicArray<TicketFormBlockModel> _form_blocks = new AtomicArray<TicketFormBlockModel>();
        private readonly AtomicArray<TicketCommentModel> _comments = new AtomicArray<TicketCommentModel>();
        private readonly AtomicArray<TicketFileModel> _files = new AtomicArray<TicketFileModel>();
        private readonly AtomicArray<TicketTransitionModel> _transitions = new AtomicArray<TicketTransitionModel>();
        /// <summary>
        /// One entry per rendered form control, plus one per transition button added in
        /// _renderButtonsAsync; _applyRulesAsync runs each entry's ApplyRulesFunc, and GetElements
        /// exposes the entries that have a view.
        /// </summary>
        private readonly List<FormControlInfo> _form_control_infos = new List<FormControlInfo>();
        /// <summary>
        /// Work queued while rendering that must not start until every section exists;
        /// FinishCreatingAsync invokes each func and moves the resulting task into _pending_tasks.
        /// </summary>
        private readonly AtomicArray<Func<System.Threading.Tasks.Task>> _unstarted_task_funcs = new AtomicArray<Func<System.Threading.Tasks.Task>>();
        /// <summary>
        /// Started but unawaited tasks (deferred rendering work and control LoadAsync calls);
        /// FinishPendingTasksAsync awaits them, and WhenDisappearingAsync does so before it may
        /// delete an unsaved issue.
        /// </summary>
        private readonly AtomicArray<Task> _pending_tasks = new AtomicArray<Task>();
        /// <summary>
        /// Built once in the constructor with the issue and its server id; _makeNewContext derives
        /// a fresh context from it for each rule evaluation.
        /// </summary>
        private TicketRuleContext _rule_context;
        /// <summary>
        /// Returned by GetValidationSubmitElements: the save buttons and only those transition
        /// buttons whose transition requires checks.
        /// </summary>
        private readonly List<View> _validation_submit_elements = new List<View>();

        public TicketIssueModel Issue { get { return _issue; } }

        /// <summary>
        /// Lowered only while a confirmed back navigation runs in HandleBackButtonPressed, so that
        /// navigation is not intercepted a second time.
        /// </summary>
        private bool blockBackButton = true;
        /// <summary>
        /// Created in _renderButtonsAsync; ResultValidatePageAsync writes its text, which relies on
        /// the actions section having been rendered first.
        /// </summary>
        private ResponsiveHeaderCell _cellChangedFieldsCounter;

        /// <summary>
        /// Only resolves the status, type issue and form; any of these may be null here, and
        /// FinishCreatingAsync reports which one is missing instead of rendering. A null container
        /// or issue throws at once.
        /// </summary>
        public TicketIssueControl( ALVITIA.Forms.IWindowContext window_context, TicketIssueControlContainer container, TicketIssueModel issue ) : base( window_context )
        {
            _container = container ?? throw new ArgumentNullException( "container" );
            _issue = issue ?? throw new ArgumentNullException( "issue" );
            // The type issue and form are both reached through the status, so a missing status
            // leaves both of them null as well.
            _status = issue.GetTicketStatus();
            _type_issue = _status?.GetTicketListTypeIssue();
            _form = _status?.GetTicketForm();
            // The rule context starts with a default ExpressionSource; each evaluation supplies
            // its own source through CreateNewContext in _makeNewContext.
            _rule_context = new TicketRuleContext( _wrapper, _window_context, _issue.server_id, default( ALVITIA.Expressions.ExpressionSource ), issue );
            Padding = new Thickness( 10 );
            Spacing = 10;
        }

        /// <summary>
        /// Must be awaited once after construction. Each failed check below logs the problem, adds
        /// an error cell and returns with nothing else rendered, so the control then shows only
        /// that message.
        /// </summary>
        public async Task FinishCreatingAsync()
        {
            // init
            if ( _status == null )
            {
                // The issue id and its status id are put into the message so the broken reference
                // can be located in the data.
                _error( "#issue doesnt have a valid status: ".Translate() + string.Format( "#{0} (ticket_issue_ticket_status_id = {1})", _issue.id, _issue.ticket_issue_ticket_status_id ) );
                return;
            }
            if ( _type_issue == null )
            {
                _error( "#issue status doesnt have a valid type issue: ".Translate() + string.Format( "#{0} '{1}'", _status.id, _status.ticket_status_title ) );
                return;
            }
            if ( _form == null )
            {
                _error( "#issue status doesnt have a valid form: ".Translate() + string.Format( "#{0} '{1}'", _status.id, _status.ticket_status_title ) );
                return;
            }

            // init data
            _form_datas.ReplaceWith( _wrapper.Get<TicketFormDataService>().CachedData.GetBy( tfd => tfd.ticket_form_data_ticket_form_id == _form.id && tfd.server_id == _issue.server_id ) );
            // A form with no form datas is treated as broken, whereas empty tabs or blocks are
            // accepted and simply render nothing.
            if ( _form_datas.Length == 0 )
            {
                _error( "#form doesnt have any form datas: ".Translate() + string.Format( "#{0} '{1}'", _form.id, _form.ticket_form_title ) );
                return;
            }
            _form_tabs.ReplaceWith( _wrapper.Get<TicketFormTabService>().CachedData.GetBy( tfd => tfd.ticket_form_tab_ticket_form_id == _form.id && tfd.server_id == _issue.server_id ) );
            _form_blocks.ReplaceWith( _wrapper.Get<TicketFormBlockService>().CachedData.GetBy( tfd => tfd.ticket_form_block_ticket_form_id == _form.id && tfd.server_id == _issue.server_id ) );
            // Comments and files attached to a specific field (nonzero field id) are excluded
            // here; only issue-level ones are listed in the comments and photos sections.
            _comments.ReplaceWith( _wrapper.Get<TicketCommentService>().GetBy( tc => tc.ticket_comment_ticket_issue_id == _issue.id && tc.server_id == _issue.server_id ).Where( tc => tc.ticket_comment_ticket_field_id == 0 ) );
            _files.ReplaceWith( _wrapper.Get<TicketFileService>().GetBy( tf => tf.ticket_file_ticket_issue_id == _issue.id && tf.server_id == _issue.server_id ).Where( tf => tf.ticket_file_ticket_field_id == 0 ) );
            // Transitions are loaded per type issue, not per status; _renderButtonsAsync later
            // filters them against the current status.
            _transitions.ReplaceWith( _wrapper.Get<TicketTransitionService>().GetBy( tc => tc.ticket_transition_ticket_type_issue_id == _type_issue.id && tc.server_id == _issue.server_id ) );

            // start
            await _renderMetadataAsync();
            // Sections are appended to the table in call order: metadata, fields, then comments
            // and photos only when the type issue enables them (any nonzero flag), then actions.
            await _renderFieldsAsync();
            if ( _type_issue.ticket_type_issue_has_comments != 0 )
            {
                await _renderCommentsAsync();
            }

            if ( _type_issue.ticket_type_issue_has_photos != 0 )
            {
                await _renderPhotosAsync();
            }

            // Rendered last; it also creates _cellChangedFieldsCounter, which the validation
            // started at the end of this method writes into.
            await _renderButtonsAsync();

            // perform pending tasks
            foreach ( var task_func in _unstarted_task_funcs.ImmutableArray )
            {
                // Loops over an ImmutableArray snapshot, so removing each entry from the live
                // array while looping does not disturb the iteration.
                _unstarted_task_funcs.Remove( task_func );
                // Invoking the func starts the work; the task is tracked instead of awaited, so
                // creation finishes without waiting for, for example, the assignee rule evaluation
                // queued by _renderMetadataAsync.
                _pending_tasks.Add( task_func() );
            }

            // force page update
            var page = _findPage( this );
            // The control may not yet sit inside a BasePageControl, in which case the permission
            // update is skipped.
            if ( page != null )
            {
                await page.ForceUpdateControlPermissionsAsync();
            }

            // Validation is started but not awaited; its outcome later reaches
            // ResultValidatePageAsync, which sets the changed-field counter text.
            Tasks.Forget( ViewValidation.TriggerValidationAsync( this ) );
        }

        /// <summary>
        /// Walks the Parent chain starting at the control itself and returns the nearest
        /// BasePageControl; null when the chain ends or meets a parent that is not a VisualElement.
        /// </summary>
        private static BasePageControl _findPage( VisualElement control )
        {
            for ( var item = control; item != null; item = item.Parent as VisualElement )
            {
                var page = item as BasePageControl;
                if ( page != null )
                {
                    return page;
                }
            }
            return null;
        }

        private async Task _renderMetadataAsync()
        {
            // Every metadata cell goes into this one collapse body, which is wrapped at the end of
            // the method in a collapse group headed by the issue's header name.
            var option_select_box = new CollapseBody( _window_context );
            {
                // LINKED ISSUES
                if ( _type_issue.ticket_type_issue_has_group != 0 )
                {
                    // The linked-issue selector appears only when the type issue supports groups
                    // and at least one linked issue exists; otherwise nothing is added for it.
                    IReadOnlyList<TicketIssueModel> linked_issues = _issue.GetLinkedIssues();
                    if ( linked_issues.Count > 0 )
                    {
                        // Header names are fetched asynchronously, giving one option per linked
                        // issue keyed by that issue's id.
                        var linked_issues_options = await linked_issues.ToAsyncEnumerable().SelectAwait( async li =>
                        {
                            var option_key = ( OptionKey ) li.id;
                            var option_text = await li.GetHeaderNameAsync();
                            return Option.From( option_key, option_text );
                        } ).ToArrayAsync();

                        var issueInIssueGroupHeaderCell = new ResponsiveHeaderCell( _window_context )
                        {
                            Text = await _type_issue.GetTextIssuesInIssueGroupAsync() ?? "#linked issues: "
                        };
                        option_select_box.Add( issueInIssueGroupHeaderCell );

                        // The source reports key 0 as the current selection; choosing an option
                        // runs _updateSelectIssueInIssueGroup, which hands the chosen issue to the
                        // container.
                        var linked_issues_control = new SelectBox( _window_context )
                        {
                            Source = OptionSource.Create( () => linked_issues_options, () => ( OptionKey ) 0 ),

                            OptionSelectedCommand = new AsyncCommand<OptionSelectedEventArgs>( this._updateSelectIssueInIssueGroup )
                        };
                        var linked_issues_collapse_cell = new ResponsiveDataCell( _window_context )
                        {
                            Content = linked_issues_control
                        };
                        option_select_box.Add( linked_issues_collapse_cell );
                    }
                }

                // TITLE
                var issueHeaderCell = new ResponsiveHeaderCell( _window_context )
                {
                    Text = "#ticket_type_issue_title: "
                };
                option_select_box.Add( issueHeaderCell );

                var issueNameCell = new ResponsiveTextCell( _window_context )
                {
                    Text = _type_issue.ticket_type_issue_title
                };
                option_select_box.Add( issueNameCell );

                // SUBJECT
                var titleHeaderCell = new ResponsiveHeaderCell( _window_context )
                {
                    Text = "#ticket_issue_title:"
                };
                option_select_box.Add( titleHeaderCell );

                var titleDataCell = new ResponsiveDataCell( _window_context )
                {
                    Content = new TextEditControl( _window_context )
                    {
                        Text = _issue.ticket_issue_title,
                        TextChangedCommand = new AsyncCommand<TextChangedEventArgs>( this._updateIssueTitle ),
                    }
                };
                option_select_box.Add( titleDataCell );

                // SHOW
                if ( _type_issue.ticket_type_issue_has_title == 1 )
                {
                    // Visibility and validatability are set together, so a hidden title never
                    // takes part in validation. Only the value 1 shows the title; any other value
                    // hides it.
                    DeclarationScope.IsVisible[titleHeaderCell] = true;
                    DeclarationScope.IsVisible[titleDataCell.Content] = true;
                    DeclarationScope.IsValidatable[titleDataCell.Content] = Validatability.Always;
                }
                else
                {
                    DeclarationScope.IsVisible[titleHeaderCell] = false;
                    DeclarationScope.IsVisible[titleDataCell.Content] = false;
                    DeclarationScope.IsValidatable[titleDataCell.Content] = Validatability.Never;
                }

                // BESCHREIBUNG
                var descriptionHeaderCell = new ResponsiveHeaderCell( _window_context )
                {
                    Text = "#ticket_issue_description:"
                };
                option_select_box.Add( descriptionHeaderCell );

                var descriptionDataCell = new ResponsiveDataCell( _window_context )
                {
                    Content = new TextEditMultilineControl( _window_context )
                    {
                        Text = _issue.ticket_issue_description,
                        HeightRequest = 125,
                        TextChangedCommand = new AsyncCommand<TextChangedEventArgs>( this._updateIssueDescription ),
                    }
                };
                option_select_box.Add( descriptionDataCell );

                // SHOW
                if ( _type_issue.ticket_type_issue_has_description == 1 )
                {
                    // Same pattern as the title: only the value 1 shows the description and makes
                    // it always validated; otherwise it is hidden and never validated.
                    DeclarationScope.IsVisible[descriptionHeaderCell] = true;
                    DeclarationScope.IsVisible[descriptionDataCell.Content] = true;
                    DeclarationScope.IsValidatable[descriptionDataCell.Content] = Validatability.Always;
                }
                else
                {
                    DeclarationScope.IsVisible[descriptionHeaderCell] = false;
                    DeclarationScope.IsVisible[descriptionDataCell.Content] = false;
                    DeclarationScope.IsValidatable[descriptionDataCell.Content] = Validatability.Never;
                }

                // STATUS
                var statusHeaderCell = new ResponsiveHeaderCell( _window_context )
                {
                    Text = "#ticket_status_title: "
                };
                option_select_box.Add( statusHeaderCell );

                var statusTextCell = new ResponsiveTextCell( _window_context )
                {
                    Text = _status.ticket_status_title
                };
                option_select_box.Add( statusTextCell );

                // ERSTELLUNGSZEITPUNKT
                if ( !_issue.IsSavedLocally && _issue.ticket_issue_user_id_creator > 0 )
                {
                    // For an issue not saved locally whose creator id is above 0, the creator
                    // becomes the current user's id on this server and is marked changed, so it
                    // counts among the changed fields.
                    _issue.ticket_issue_user_id_creator = _wrapper.AuthenticationDetails.CurrentUser.user_ids[() => _issue.server_id];
                    _issue.MarkFieldChanged( "ticket_issue_user_id_creator" );
                }
                if ( !_issue.IsSavedLocally && _issue.ticket_issue_user_id_modifier > 0 )
                {
                    // Same rule for the modifier id, applied independently of the creator check
                    // above.
                    _issue.ticket_issue_user_id_modifier = _wrapper.AuthenticationDetails.CurrentUser.user_ids[() => _issue.server_id];
                    _issue.MarkFieldChanged( "ticket_issue_user_id_modifier" );
                }

                var createdHeaderCell = new ResponsiveHeaderCell( _window_context )
                {
                    Text = "#timestamp created: "
                };
                option_select_box.Add( createdHeaderCell );

                // Time and user are joined by a line break, and TextHeightRequest is 1.5 base
                // element heights to fit the two lines; the user is looked up by server and id.
                var createdTextCell = new ResponsiveTextCell( _window_context )
                {
                    Text = _issue.ticket_issue_time_created.FormatLocal() + " \n" + "#by: ".Translate()
                        + _wrapper.Get<UserService>().CachedData.GetById( _issue.server_id, _issue.ticket_issue_user_id_creator ).ToLabelLong( "null" ),

                    TextHeightRequest = Forms.AppStyleBase.BaseElementHeight * 1.5
                };
                option_select_box.Add( createdTextCell );

                var modifiedHeaderCell = new ResponsiveHeaderCell( _window_context )
                {
                    Text = "#timestamp modified: "
                };
                option_select_box.Add( modifiedHeaderCell );

                var modifiedTextCell = new ResponsiveTextCell( _window_context )
                {
                    Text = _issue.ticket_issue_time_modified.FormatLocal() + " \n" + "#by: ".Translate()
                        + _wrapper.Get<UserService>().CachedData.GetById( _issue.server_id, _issue.ticket_issue_user_id_modifier ).ToLabelLong( "null" ),

                    TextHeightRequest = Forms.AppStyleBase.BaseElementHeight * 1.5
                };
                option_select_box.Add( modifiedTextCell );

                // BEARBEITER
                var assigneeHeaderCell = new ResponsiveHeaderCell( _window_context )
                {
                    Text = "#ticket_issue_user_id_assignee: "
                };
                option_select_box.Add( assigneeHeaderCell );

                // Created without a Source; the deferred task below assigns it once the assignee
                // rule has been evaluated, so the box has no options until then.
                var data_control = new SelectBox( _window_context )
                {
                    SelectDialogEnabled = true,
                    SelectDialogSearchBarEnabled = true,
                    OptionSelectedCommand = new Command<OptionSelectedEventArgs>( this._updateUserAssignee ),
                };

                // Queued rather than started, so FinishCreatingAsync runs it only after every
                // section exists; the body runs on the thread pool through Task.Run.
                _unstarted_task_funcs.Add( () => Task.Run( async () =>
                {
                    var user_id = _wrapper.AuthenticationDetails.CurrentUser.user_ids[() => _issue.server_id];

                    // Evaluates the type issue's assignee rule code in a rule context of the
                    // issue; the source names the table, column and entity the code belongs to.
                    var source = await ExpressionInterpreter.EvaluateCodeAsync( ( ( IFormEntity ) _issue ).NewRuleContext( new ALVITIA.Expressions.ExpressionSource()
                    {
                        WindowContext = _window_context,
                        CodeTableName = _type_issue.Table?.TableName,
                        CodeColumnName = "ticket_type_issue_users_assignee_rule_code",
                        CodeEntityId = _type_issue.id,
                    } ), _type_issue.ticket_type_issue_users_assignee_rule_code );

                    // Only the dictionary's values are used; values that are not User are dropped
                    // by OfType below.
                    var users_assignee = ExpressionHelper.ToDictionary( source ).Values.ToArray();

                    // Sort keys: current user "1", creator "2", assignee "3", everyone else "4"
                    // plus the rule index padded to eight digits. Index 7 gives "400000007", which
                    // sorts after "400000002" and before "400000012" because the padding keeps
                    // string order equal to numeric order. A user matching several roles gets the
                    // earliest key.
                    var options_users_assignee = users_assignee.OfType<User>().Select( ( u, i ) => (i, u) ).OrderBy( t =>
                    {
                        return t.u.user_ids.Contains( user_id ) ? "1" : t.u.user_ids.Contains( _issue.ticket_issue_user_id_creator ) ? "2" : t.u.user_ids.Contains( _issue.ticket_issue_user_id_assignee ) ? "3" : $"4{t.i:00000000}";
                    } ).Select( t =>
                    {
                        // The option key is the user's id on this issue's server, matching the id
                        // stored in ticket_issue_user_id_assignee.
                        return Option.From( ( OptionKey ) t.u.user_ids[_issue.server_id], t.u.Format( _wrapper, "", UserFormatType.LONG ) );
                    } ).ToList();

                    // The Source is assigned on the main thread, as it touches a UI control; the
                    // selected key is read live from the issue through _getUserAssigneeOptionKey.
                    MainThread.Of( _wrapper ).BeginInvokeOnMainThread( () =>
                    {
                        data_control.Source = OptionSource.Create( () => options_users_assignee, _getUserAssigneeOptionKey );
                    } );
                } ) );

                var assigneeDataCell = new ResponsiveDataCell( _window_context )
                {
                    Content = data_control
                };

                assigneeHeaderCell.SetMaster( data_control );
                option_select_box.Add( assigneeDataCell );

                // SHOW
                if ( _type_issue.ticket_type_issue_has_assignee == 1 )
                {
                    // Only visibility is toggled for the assignee; unlike title and description,
                    // its validatability is left unchanged here.
                    DeclarationScope.IsVisible[assigneeHeaderCell] = true;
                    DeclarationScope.IsVisible[data_control] = true;
                }
                else
                {
                    DeclarationScope.IsVisible[assigneeHeaderCell] = false;
                    DeclarationScope.IsVisible[data_control] = false;
                }

                // COLLAPSE
                var collapseGroup = new CollapseGroup( _window_context );
                var collapseHeader = new CollapseHeader( _window_context );
                // The group header shows the issue's own header name, the same kind of text used
                // for the linked-issue options.
                collapseHeader.Text = await _issue.GetHeaderNameAsync();
                collapseGroup.Add( collapseHeader );

                collapseGroup.Add( option_select_box );
                Add( collapseGroup );
            }
        }

        private async Task _renderFieldsAsync()
        {
            // RenderAsync builds the FormControlInfos for the form's datas, blocks and tabs, with
            // this control as the rule executor and view collection; infos without a cell are
            // still kept, so their rules and views stay reachable.
            foreach ( var info in await FormExtensions.RenderAsync( _window_context, this._issue, _form_datas, _form_blocks, _form_tabs, this ) )
            {
                _form_control_infos.Add( info );
                if ( info.Cell != null )
                {
                    Add( info.Cell );
                }
            }

            // LoadAsync
            foreach ( var info in _form_control_infos )
            {
                // Controls that load data get LoadAsync started now and tracked rather than
                // awaited, so rendering goes on while their values load.
                if ( info.View is IFormDataControl data_control )
                {
                    _pending_tasks.Add( data_control.LoadAsync() );
                }
            }
        }

        public async Task FinishPendingTasksAsync()
        {
            // Awaits the tracked tasks one by one in list order and removes each once it has
            // completed; a faulted task rethrows here.
            foreach ( var task in _pending_tasks )
            {
                await task;
                _pending_tasks.Remove( task );
            }
        }

        // applying rules

        private async Task _applyRulesAsync()
        {
            // Every rule function is started before any is awaited, so the rules evaluate
            // concurrently; WhenAll then waits for all of them and rethrows a failure.
            var task_list = new List<Task>();

            {
                foreach ( var info in _form_control_infos )
                {
                    var apply_rule_func = info.ApplyRulesFunc;
                    if ( apply_rule_func != null )
                    {
                        task_list.Add( apply_rule_func() );
                    }
                }
            }

            await Task.WhenAll( task_list.ToArray() );
        }

        async Task IFormRuleViewCollection.TriggerApplyRulesAsync()
        {
            // Reruns the same rule pass as WhenAppearingAsync when asked through
            // IFormRuleViewCollection.
            await _applyRulesAsync();
        }

        async Task<bool> IFormRuleExecutor.ExecuteRuleAsync( IExpression rule, bool default_value, ExpressionSource caller, Action<IExpressionContext> context_func )
        {
            // A null rule returns default_value without building a context; otherwise the result
            // is converted with ToBool. Transition buttons pass true, so a transition without a
            // use rule stays visible.
            if ( rule == null )
            {
                return default_value;
            }
            else
            {
                return ExpressionHelper.ToBool( await ExpressionInterpreter.EvaluateExpressionAsync( _makeNewContext( caller, context_func ), rule ) );
            }
        }

        async Task<string> IFormRuleExecutor.ExecuteRuleAsync( IExpression rule, string default_value, ExpressionSource caller, Action<IExpressionContext> context_func )
        {
            // String counterpart of the boolean overload, with the same null handling; the result
            // is converted with ToString.
            if ( rule == null )
            {
                return default_value;
            }
            else
            {
                return ExpressionHelper.ToString( await ExpressionInterpreter.EvaluateExpressionAsync( _makeNewContext( caller, context_func ), rule ) );
            }
        }

        private IExpressionContext _makeNewContext( ExpressionSource caller, Action<IExpressionContext> context_func )
        {
            // Each evaluation gets a fresh context for the given caller with the issue bound to
            // "issue" at user scope; context_func runs last, so it can add variables or overwrite
            // that binding.
            var context = _rule_context.CreateNewContext( caller );
            context.SetVariable( ( Identifier ) "issue", _issue, VariableScope.User );
            if ( context_func != null )
            {
                context_func( context );
            }

            return context;
        }

        // COMMENTS
        private async Task _renderCommentsAsync()
        {
            // Layout: the editor row, then a submit and a show button cell. Comments are inserted
            // before the editor row, so all of them sit above the input controls in insertion
            // order.
            var collapsebody = new CollapseBody( _window_context );
            // Anchor for InsertBefore; it is set once the editor row has been added, and every
            // _createCommentCell call below comes after that.
            ResponsiveCell firstButtonCell = null;

            //
            var editorComment = new TextEditMultilineControl( _window_context )
            {
                HeightRequest = 125,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Placeholder = "#ticket_comment_text placeholder".Translate(),
            };
            var buttonSubmitComment = new TextButton( _window_context )
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Text = "#ticket_comment button add send".Translate(),
                ColorType = ColorType.PRIMARY,
            };
            var buttonShowComment = new TextButton( _window_context )
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Text = "#ticket_comment button add show".Translate(),
                ColorType = ColorType.PRIMARY,
            };

            // Shared by ToggleState, the show button and submitCommentAsync; false means only the
            // show button is visible.
            var isEditorShown = false;
            // Shown: the show button hides, the editor and submit button appear, and the editor is
            // validated only while visible. Hidden: the reverse, and the editor is excluded from
            // validation altogether.
            void ToggleState()
            {
                if ( isEditorShown )
                {
                    DeclarationScope.IsValid[buttonSubmitComment] = false;
                    DeclarationScope.IsVisible[buttonShowComment] = false;
                    DeclarationScope.IsVisible[new Xamarin.Forms.View[] { buttonSubmitComment, editorComment }] = true;
                    DeclarationScope.IsValidatable[editorComment] = Validatability.IfVisible;
                }
                else
                {
                    DeclarationScope.IsValid[buttonSubmitComment] = true;
                    DeclarationScope.IsVisible[buttonShowComment] = true;
                    DeclarationScope.IsVisible[new Xamarin.Forms.View[] { buttonSubmitComment, editorComment }] = false;
                    DeclarationScope.IsValidatable[editorComment] = Validatability.Never;
                }

            }

            //
            async Task submitCommentAsync()
            {
                // The editor is hidden, and so excluded from validation, before TriggerSaveAsync
                // runs validation at its end.
                isEditorShown = false;
                ToggleState();

                // The issue is saved first, which also clears _is_not_yet_explicitly_saved, so an
                // issue that receives a comment is not deleted by WhenDisappearingAsync.
                await this.TriggerSaveAsync();

                // The text is captured and the editor cleared right away; an empty or
                // whitespace-only entry creates no comment, although the issue has still been
                // saved.
                var text = ( editorComment.Text ?? string.Empty ).Trim().UppercaseFirst();
                editorComment.Text = string.Empty;

                if ( !string.IsNullOrEmpty( text ) )
                {
                    // The comment model is created with the current user's id on this server and
                    // the current time, and is saved inside Task.Run; its cell is added only after
                    // that completes.
                    var comment = await Task.Run( async () =>
                    {
                        var comment = new TicketCommentModel( TableInstance.Create( _wrapper, _issue.server_id ) )
                        {
                            ticket_comment_ticket_issue_id = _issue.id,
                        };
                        comment.ticket_comment_user_id = _wrapper.AuthenticationDetails.CurrentUser.user_ids[() => _issue.server_id];
                        comment.ticket_comment_time_created = UnixTimestamp.Now;
                        comment.ticket_comment_text = text;
                        await comment.SaveAsync();
                        return comment;
                    } );

                    _createCommentCell( comment );
                }
            }

            // Each comment adds a header cell and a disabled text cell, both inserted before
            // firstButtonCell, so new comments land just above the editor, after the older ones.
            void _createCommentCell( TicketCommentModel tc )
            {
                var headerCell = new ResponsiveHeaderCell( _window_context )
                {
                    Text = tc.GetHeaderCellText(),
                    IsMeasureContentAllowed = true,
                };
                collapsebody.InsertBefore( headerCell, firstButtonCell );

                var textControl = new TextControl( _window_context )
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Text = ( tc.ticket_comment_text ?? string.Empty ).Trim().UppercaseFirst(),
                    MarkupLanguage = MarkupLanguage.Raw,
                    LineBreakMode = LineBreakMode.WordWrap,
                };
                // Disabled so the comment text is displayed read-only.
                DeclarationScope.IsEnabled[textControl] = false;
                var rowCell = new ResponsiveDataCell( _window_context )
                {
                    Content = textControl,
                    IsMeasureContentAllowed = true,
                };
                collapsebody.InsertBefore( rowCell, firstButtonCell );
            }

            buttonSubmitComment.ClickedCommand = new AsyncCommand( submitCommentAsync );
            buttonShowComment.ClickedCommand = new Command( () =>
            {
                _issue.MarkFieldChanged( "TicketCommentModel" );
                isEditorShown = true;
                ToggleState();
            } );

            // The editor takes a full-width row (100 at every size); this row is the anchor that
            // comment cells are inserted before.
            var buttonRow = new ResponsiveCell( _window_context )
            {
                Content = editorComment,
                S = 100,
                M = 100,
                L = 100,
            };
            collapsebody.Add( buttonRow );
            firstButtonCell = buttonRow;

            // Each 50-wide button cell is paired with a 50-wide empty header cell that SetMaster
            // below links to its button.
            var headerButtonSubmitButtonCell = new ResponsiveHeaderCell( _window_context )
            {
                Clear = true,
                S = 50,
                M = 50,
                L = 50,
            };
            collapsebody.Add( headerButtonSubmitButtonCell );

            var buttonSubmitButtonCell = new ResponsiveCell( _window_context )
            {
                Content = buttonSubmitComment,
                S = 50,
                M = 50,
                L = 50,
            };
            collapsebody.Add( buttonSubmitButtonCell );

            var headerButtonShowButtonCell = new ResponsiveHeaderCell( _window_context )
            {
                Clear = true,
                S = 50,
                M = 50,
                L = 50,
            };
            collapsebody.Add( headerButtonShowButtonCell );

            var buttonShowButtonCell = new ResponsiveCell( _window_context )
            {
                Content = buttonShowComment,
                S = 50,
                M = 50,
                L = 50,
            };
            collapsebody.Add( buttonShowButtonCell );

            headerButtonSubmitButtonCell.SetMaster( buttonSubmitComment );
            headerButtonShowButtonCell.SetMaster( buttonShowComment );

            // Applies the initial hidden-editor state before the section is added to the table.
            ToggleState();

            // RenderExising
            foreach ( var tc in _comments )
            {
                // Existing comments keep their loaded order, each inserted before the editor row.
                _createCommentCell( tc );
            }

            // COLLAPSE
            var collapseGroup = new CollapseGroup( _window_context );
            collapseGroup.Add( new CollapseHeader( _window_context ) { Text = "#issue header comments".Translate() } );
            collapseGroup.Add( collapsebody );
            Add( collapseGroup );
        }

        // PHOTOS

        private async Task _renderPhotosAsync()
        {
            // Same layout scheme as comments: photo rows are inserted before firstButtonCell,
            // which is the photo button cell, so they appear above both buttons.
            var collapsebody = new CollapseBody( _window_context );
            ResponsiveCell firstButtonCell = null;

            void _createPhotoRow( TicketFileModel tf )
            {
                // Each row wraps the file in a PhotoControlEntry and takes its sizes from this
                // control through IPhotoControlRowParent.
                var photoRow = new EditablePhotoControlRow( this, _window_context, new PhotoControlEntry( tf ) );

                var rowCell = new ResponsiveCell( _window_context )
                {
                    Content = photoRow,
                    S = 100,
                    M = 100,
                    L = 100,
                };
                collapsebody.InsertBefore( rowCell, firstButtonCell );
            }

            //
            void PhotoButtonTapped( object sender, EventArgs e )
            {
                // Without an available camera the tap does nothing; the gallery path has no such
                // check.
                if ( !CameraHelper.IsCameraAvailable( _wrapper ) )
                {
                    return;
                }

                // The callback may receive null, in which case nothing is inserted and the issue
                // is not saved.
                CameraHelper.TakePhoto( _window_context, async photo_file =>
                {
                    if ( photo_file != null )
                    {
                        await _insertFile( ( PhotoFile )photo_file );
                    }
                } );
            }

            void GalleryButtonTapped( object sender, EventArgs e )
            {
                CameraHelper.PickPhoto( _window_context, async photo_file =>
                {
                    if ( photo_file != null )
                    {
                        await _insertFile( ( PhotoFile )photo_file );
                    }
                } );
            }

            // Tags the file record with fixed base, group and parameter values and puts the issue
            // id into file_param_3, tying the file to this issue.
            void _prepareFile( FileModel f )
            {
                f.file_base = "TICKET";
                f.file_group = "TICKET";
                f.file_param_1 = "PHOTO";
                f.file_param_3 = (long)this._issue.id;
            }

            async Task _insertFile( PhotoFile photo_file )
            {
                // Saving first clears _is_not_yet_explicitly_saved, so an issue that receives a
                // photo is kept when the page disappears.
                await this.TriggerSaveAsync();

                // The queue handler is obtained per window context and server.
                var queue_file_handler = QueueFileHandler.Get( _window_context, this._issue.server_id );

                // InsertAssetAsync takes two callbacks: the first prepares the file record, the
                // second receives it. Here the second saves the file, then a TicketFileModel
                // linking its guid to the issue, and only then adds the photo row.
                await queue_file_handler.InsertAssetAsync( photo_file, ( file ) =>
                {
                    _prepareFile( file as FileModel );
                }, async f =>
                {
                    await System.Threading.Tasks.Task.Run( async () =>
                    {
                        await f.SaveAsync();

                        var tf = new TicketFileModel( TableInstance.Create( _wrapper, this._issue.server_id ) )
                        {
                            ticket_file_ticket_issue_id = this._issue.id,
                        };
                        tf.ticket_file_user_id = this._wrapper.AuthenticationDetails.CurrentUser.user_ids[() => _issue.server_id];
                        tf.ticket_file_time_created = UnixTimestamp.Now;
                        tf.ticket_file_file_guid = f.guid;

                        await tf.SaveAsync();

                        // Adding the row touches the UI, so it is marshalled to the main thread
                        // from inside Task.Run.
                        await MainThread.Of( _wrapper ).InvokeOnMainThreadAsync( () =>
                        {
                            _createPhotoRow( tf );
                        } );
                    } );
                } );
            }

            {
                var photoButton = new TextButton( _window_context )
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Text = "#new photo".Translate(),
                    ColorType = ColorType.PRIMARY,
                };
                var galleryButton = new TextButton( _window_context )
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Text = "#gallery".Translate(),
                    ColorType = ColorType.PRIMARY,
                };

                photoButton.Clicked += PhotoButtonTapped;
                galleryButton.Clicked += GalleryButtonTapped;

                var photoButtonCell = new ResponsiveCell( _window_context )
                {
                    Clear = true,
                    Content = photoButton,
                    S = 50,
                    M = 50,
                    L = 50,
                };
                collapsebody.Add( photoButtonCell );
                // The photo button cell is the insert anchor, so photo rows stay above both
                // buttons.
                firstButtonCell = photoButtonCell;

                var galleryButtonCell = new ResponsiveCell( _window_context )
                {
                    Content = galleryButton,
                    S = 50,
                    M = 50,
                    L = 50,
                };
                collapsebody.Add( galleryButtonCell );
            }

            Log.Debug( "_files: " + _files.ToJson( false, true, true, false ) );

            // RenderExising
            foreach ( var tf in _files )
            {
                // Existing photos are rendered in loaded order, each inserted before the button
                // cells.
                _createPhotoRow( tf );
            }

            // COLLAPSE
            var collapseGroup = new CollapseGroup( _window_context );
            collapseGroup.Add( new CollapseHeader( _window_context ) { Text = "#issue header photos".Translate() } );
            collapseGroup.Add( collapsebody );
            Add( collapseGroup );
        }

        // BUTTONS

        private async Task _renderButtonsAsync()
        {
            var collapsebody = new CollapseBody( _window_context );

            // A transition qualifies only if its type is "BUTTON", it is enabled for the app, its
            // source is 0 or this status, and its target is not the current status. On status 5,
            // source 0 with target 7 qualifies; source 5 with target 5 does not.
            var _transitions_possible = _transitions.Where( t =>
            {
                var use_transition = true;
                return use_transition &&
                    t.ticket_transition_type == "BUTTON" &&
                    t.ticket_transition_use_in_app == 1 &&
                    t.ticket_transition_source_ticket_status_id.IsAny<RowIdentifier>( 0, _status.id ) &&
                    t.ticket_transition_target_ticket_status_id_ok != _status.id;
            } ).ToImmutableArray();

            // STATUS
            var statusHeaderCell = new ResponsiveHeaderCell( _window_context )
            {
                Text = "#ticket_status_title: "
            };
            collapsebody.Add( statusHeaderCell );

            // The status text here comes from GetStatusTitleAsync, whereas the metadata section
            // shows _status.ticket_status_title directly.
            var statusTextCell = new ResponsiveTextCell( _window_context )
            {
                Text = await _issue.GetStatusTitleAsync( _window_context )
            };
            collapsebody.Add( statusTextCell );

            // CHANGE

            if ( _transitions_possible.Length > 0 )
            {
                var headerCell = new ResponsiveHeaderCell( _window_context )
                {
                    Text = "#issue header change status: "
                };
                collapsebody.Add( headerCell );

                // Counts rendered buttons: the first sits beside the change-status header, and
                // each later one gets its own empty header cell. Skipped transitions do not
                // advance the count.
                var i = 0;
                foreach ( var transition in _transitions_possible )
                {
                    var to_status = transition.GetStatusTo();
                    // A transition whose target status cannot be resolved shows an error cell and
                    // gets no button; the other buttons are still rendered.
                    if ( to_status == null )
                    {
                        _error( $"Invalid target status '{transition.ticket_transition_target_ticket_status_id_ok}' specified in transition '{transition.id}'!" );
                        continue;
                    }

                    var btext = transition.GetButtonText();
                    var ctext = transition.GetConfirmText();

                    ResponsiveHeaderCell headerButtonCell = null;
                    if ( i >= 1 )
                    {
                        headerButtonCell = new ResponsiveHeaderCell( _window_context )
                        {
                            Text = ""
                        };
                        collapsebody.Add( headerButtonCell );
                    }

                    // The StyleId is also used as the FormElementName of the use rule's
                    // ExpressionSource, so the rule is evaluated with this button as its form
                    // element.
                    var button_styleid = "button_transition_" + transition.id;
                    TextButton button = new TextButton( _window_context )
                    {
                        StyleId = button_styleid,
                        Text = btext.Translate(),
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        ColorType = to_status.ColorType,

                        ClickedCommand = new AsyncCommand( async () =>
                        {
                            // Each press starts a fresh attempt: clearing the container's check
                            // discards progress from any earlier group transition.
                            _transition_check_of_linked_issues = null;
                            await _attemptTransitionAsync( transition );
                        } )
                    };

                    if ( headerButtonCell != null )
                    {
                        headerButtonCell.SetMaster( button );
                    }

                    // Registering the button as a FormControlInfo lets every _applyRulesAsync pass
                    // re-evaluate the transition's use rule and set the button's visibility under
                    // its own scope. The info has no view, so GetElements skips it.
                    _form_control_infos.Add( new FormControlInfo()
                    {
                        ApplyRulesFunc = async () =>
                        {
                            var use = await ( ( IFormRuleExecutor ) this ).ExecuteRuleAsync(
                                transition.GetUseRule(),
                                true,
                                new ExpressionSource()
                                {
                                    WindowContext = _window_context,
                                    FormElementName = ( Identifier ) button_styleid,
                                    FormEventName = ( Identifier ) "validation",
                                    FormPageName = ( Identifier ) GetType().Name,
                                },
                                null );
                            button.SetIsVisibleScoped( "transition_use_rule_result", use );
                        },
                    } );

                    // Only transitions that require checks hand their button to page validation
                    // through GetValidationSubmitElements.
                    if ( transition.ticket_transition_use_required_checks != 0 )
                    {
                        _validation_submit_elements.Add( button );
                    }

                    var buttonRow = new ResponsiveDataCell( _window_context )
                    {
                        Content = button
                    };
                    collapsebody.Add( buttonRow );
                    i++;
                }
            }
            else if ( IsDebug )
            {
                var headerCell = new ResponsiveHeaderCell( _window_context )
                {
                    Text = "#issue no allowed transitions found"
                };
                collapsebody.Add( headerCell );
            }

            // BUTTON
            collapsebody.Add( new ResponsiveSpaceCell( _window_context ) );
            // Starts hidden with the no-changes text; ResultValidatePageAsync replaces the text
            // after each validation.
            _cellChangedFieldsCounter = new ResponsiveHeaderCell( _window_context )
            {
                Always = 100,
                LineBreakMode = LineBreakMode.WordWrap,
                IsMeasureContentAllowed = true,
                Text = "#issue no changed fields.".Translate(),
            };
            collapsebody.Add( _cellChangedFieldsCounter );
            DeclarationScope.IsVisible[_cellChangedFieldsCounter] = false;

            // BUTTON
            var buttonRow1 = new ResponsiveCell( _window_context )
            {
                Content = new TextButton( _window_context )
                {
                    StyleId = "button_save",
                    Text = "#save changes".Translate(),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    ColorType = ColorType.PRIMARY,

                    ClickedCommand = new AsyncCommand( async () =>
                    {
                        // An empty title falls back to the type issue's title; navigation back
                        // happens only after the save has finished.
                        if ( string.IsNullOrEmpty( _issue.ticket_issue_title ) )
                        {
                            _issue.ticket_issue_title = _type_issue.ticket_type_issue_title;
                        }

                        await this.TriggerSaveAsync();
                        await _window_context.GetNavigation().NavigateBackAsync();
                    } )
                }
            };

            // The visibility function always returns true, so the save button stays visible.
            buttonRow1.Content.SetVisibilityFunction( _ =>
            {
                return true;
            } );
            _validation_submit_elements.Add( buttonRow1.Content );
            collapsebody.Add( buttonRow1 );

            // Save-and-new is offered only for types with groups, and only while the issue is in
            // the first status.
            if ( this._type_issue.ticket_type_issue_has_group != 0 && this._status.ticket_status_is_first_status != 0 )
            {
                // SAVE AND NEW LINKED_ISSUE

                string ticket_type_issue_text_shared_fields_create_another_result = ExpressionHelper.ToString( await ExpressionInterpreter.EvaluateCodeAsync(
                    this._makeNewContext( new ExpressionSource()
                    {
                        CodeTableName = _type_issue.Table.TableName,
                        CodeColumnName = "ticket_type_issue_text_shared_fields_create_another",
                        CodeEntityId = _type_issue.id,
                    }, null ), _type_issue.ticket_type_issue_text_shared_fields_create_another ) );

                // The button text is the result of the type issue's create-another code; a null or
                // empty result falls back to the keyed default text.
                var buttonRow2 = new ResponsiveCell( _window_context )
                {
                    Content = new TextButton( _window_context )
                    {
                        StyleId = "button_save_and_new_linked_issue",
                        Text = ticket_type_issue_text_shared_fields_create_another_result?.NullIfEmpty() ?? "#issue new linked issue".Translate(),
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        ColorType = ColorType.PRIMARY,

                        ClickedCommand = new AsyncCommand( async () =>
                        {
                            if ( string.IsNullOrEmpty( _issue.ticket_issue_title ) )
                            {
                                _issue.ticket_issue_title = _type_issue.ticket_type_issue_title;
                            }

                            // An issue without a group (id 0) first gets a newly saved group, so
                            // that this issue and the new one share its id.
                            if ( _issue.ticket_issue_ticket_issue_group_id == 0 )
                            {
                                var issue_group = await Task.Run( async () =>
                                {
                                    TicketIssueGroupModel issue_group = new TicketIssueGroupModel( TableInstance.Create( _wrapper, _issue.server_id ) );
                                    await issue_group.SaveAsync();
                                    return issue_group;
                                } );

                                _issue.ticket_issue_ticket_issue_group_id = issue_group.id;
                            }

                            // Passing true puts every changed shared-on-edit field into the
                            // no-dialog set, so all of them are copied to linked issues without
                            // asking.
                            await this.TriggerSaveAsync( true );

                            var new_linked_issue = await Task.Run( async () =>
                            {
                                // The new issue takes this issue's status, group and shop, with
                                // the current user as creator and modifier; its flag of 1 makes
                                // WhenDisappearingAsync mark it deleted unless TriggerSaveAsync
                                // saves it first.
                                var new_linked_issue = new TicketIssueModel( TableInstance.Create( _wrapper, _issue.server_id ) )
                                {
                                    _is_not_yet_explicitly_saved = 1,            // don't save
                                    ticket_issue_ticket_issue_group_id = _issue.ticket_issue_ticket_issue_group_id,
                                    ticket_issue_ticket_status_id = _status.id,
                                    ticket_issue_shop_id = _issue.ticket_issue_shop_id,
                                    ticket_issue_user_id_creator = _wrapper.AuthenticationDetails.CurrentUser.user_ids[() => _issue.server_id],
                                    ticket_issue_time_created = UnixTimestamp.Now,
                                    ticket_issue_user_id_modifier = _wrapper.AuthenticationDetails.CurrentUser.user_ids[() => _issue.server_id],
                                    ticket_issue_time_modified = UnixTimestamp.Now,
                                };
                                await new_linked_issue.SaveAsync();

                                // shared_on_issue_create fields
                                var shared_fields = _wrapper.Get<TicketFieldService>().GetAll( 10000 ).Where( f => ( ( IField ) f ).field_is_shared_on_create );
                                // Shared-on-create fields, filtered from up to 10000 ticket
                                // fields, are copied by _copySharedFields from this issue to each
                                // issue it lists as linked.
                                if ( shared_fields.Any() )
                                {
                                    Log.Debug( "Copy shared fields on create..." );
                                    _copySharedFields( shared_fields );
                                }
                                else
                                {
                                    Log.Debug( "There are no shared fields on create." );
                                }

                                return new_linked_issue;
                            } );

                            // The container then loads the new issue for editing.
                            await _container.LoadIssueAsync( new_linked_issue );
                        } )
                    }
                };

                buttonRow2.Content.SetVisibilityFunction( _ =>
                {
                    return true;
                } );
                _validation_submit_elements.Add( buttonRow2.Content );
                collapsebody.Add( buttonRow2 );
            }

            // COLLAPSE
            var collapseGroup = new CollapseGroup( _window_context );
            collapseGroup.Add( new CollapseHeader( _window_context ) { Text = "#issue header actions".Translate() } );
            collapseGroup.Add( collapsebody );
            Add( collapseGroup );
        }

        // TRANSITION METHODS
        async Task _attemptTransitionAsync( TicketTransitionModel transition )
        {
            // The target status is resolved again; an unresolved one reports an error and leaves
            // the issue unchanged.
            var to_status = transition.GetStatusTo();
            if ( to_status == null )
            {
                _error( $"Invalid target status '{transition.ticket_transition_target_ticket_status_id_ok}' specified in transition '{transition.id}'!" );
                return;
            }

            var btext = transition.GetButtonText();
            var ctext = transition.GetConfirmText();

            // A transition with a form, looked up by its form id on this server, opens a form
            // dialog whose submit continues the transition; without a form, a yes/no dialog using
            // the button and confirm texts does so.
            var form = Wrapper.Get<TicketFormService>().GetById( this._issue.server_id, transition.ticket_transition_ticket_form_id );
            if ( form != null )
            {
                var form_window = new TicketIssueFormDialog( _window_context, _issue.GetShop(), _issue, transition, form );
                form_window.SubmitCommand = new AsyncCommand( async () =>
                {
                    await _hasCheckedTransitionAsync( transition );
                } );

                _window_context.GetNavigation().OpenDialog( form_window );
            }
            else
            {
                ConfirmDialogParameters parameters = new ConfirmDialogParameters( _window_context )
                {
                    Title = btext.Translate(),
                    Message = ctext,
                    ButtonConfirm = "#yes",
                    ButtonCancel = "#no"
                };
                parameters.HandleResult = async ( res ) =>
                {
                    if ( res )
                    {
                        await _hasCheckedTransitionAsync( transition );
                    }
                };
                Dialogs.OpenConfirmDialog( parameters );
            }
        }

        private async Task _hasCheckedTransitionAsync( TicketTransitionModel transition )
        {
            var linked_issues = _issue.GetLinkedIssues();
            // Transitions that do not affect the entire group, and issues without linked issues,
            // go straight to the status change.
            if ( transition.ticket_transition_affects_entire_group != 0 && linked_issues.Length > 0 )
            {
                // The check object is created once per attempt and reused, so progress over the
                // linked issues survives later calls while the container keeps it.
                _transition_check_of_linked_issues = _transition_check_of_linked_issues ?? new TicketTransitionCheckForLinkedIssues( transition, _issue, linked_issues, linked_issues );
                var issue_to_check = _transition_check_of_linked_issues.UncheckedIssues.FirstOrDefault();
                if ( issue_to_check != null )
                {
                    // The flag makes the validation that follows loading this issue re-enter
                    // _attemptTransitionAsync from ResultValidatePageAsync; once UncheckedIssues
                    // yields nothing, the transition is performed here.
                    _transition_check_of_linked_issues.AfterNextValidationAttemptTransition = true;
                    await _container.LoadIssueAsync( issue_to_check );
                }
                else
                {
                    await _performActualTransitionAsync( transition );
                }
            }
            else
            {
                await _performActualTransitionAsync( transition );
            }
        }

        private async Task _performActualTransitionAsync( TicketTransitionModel transition )
        {
            // A transition that does not affect the whole group removes the issue from its group
            // by setting the group id to 0.
            if ( transition.ticket_transition_affects_entire_group == 0 )
            {
                _issue.ticket_issue_ticket_issue_group_id = 0;
            }

            var to_status = transition.GetStatusTo();
            // Relies on the target status resolved in _attemptTransitionAsync; the id is set
            // before the save, so TriggerSaveAsync persists it together with the other edits.
            _issue.ticket_issue_ticket_status_id = to_status.id;

            await this.TriggerSaveAsync();

            // After the save, the container setting decides whether to navigate back or reload.
            if ( _container.NavigateBackAfterTransitionChanged )
            {
                await _window_context.GetNavigation().NavigateBackAsync();
            }
            else
            {
                await _container.ReloadAsync();
            }
        }

        //
        public Task<bool> BeforeValidatePageAsync()
        {
            // No pre-check: always true, so validation proceeds.
            return Task.FromResult( true );
        }

        public Task<bool> AfterValidatePageAsync()
        {
            // No post-check either: always true.
            return Task.FromResult( true );
        }

        public async Task ResultValidatePageAsync( ViewValidationResult validation_result )
        {
            // Message choice: invalid fields win over any count; otherwise 1 gives the singular
            // text, 3 gives the plural text with "{0}" replaced by "3", and 0 gives the no-changes
            // text.
            var res = validation_result.Result;
            var changed_fields = _issue.GetChangedFieldCount();

            string msg;
            if ( !res )
            {
                msg = "#issue there are invalid fields so no saving possible".Translate();
            }
            else if ( changed_fields == 1 )
            {
                msg = "#issue one changed field:".Translate().Replace( "{0}", changed_fields.ToInvariantString() );
            }
            else if ( changed_fields > 1 )
            {
                msg = "#issue {0} changed fields:".Translate().Replace( "{0}", changed_fields.ToInvariantString() );
            }
            else
            {
                msg = "#issue no changed fields.".Translate();
            }
            _cellChangedFieldsCounter.Text = msg;

            // Continues a group transition only after validating a linked issue loaded for it; the
            // flag is cleared first, so a later validation does not start the attempt again.
            if ( _transition_check_of_linked_issues != null && _transition_check_of_linked_issues.AfterNextValidationAttemptTransition )
            {
                _transition_check_of_linked_issues.AfterNextValidationAttemptTransition = false;

                if ( res )
                {
                    // A valid issue re-attempts the stored transition from this issue, which opens
                    // its form or confirm dialog again.
                    await _attemptTransitionAsync( _transition_check_of_linked_issues.Transition );
                }
                else
                {
                    // The title uses the type issue's issue text, with a keyed fallback when the
                    // type issue or its text is missing.
                    Dialogs.OpenMessageBox( _window_context, _type_issue != null ? ( await _type_issue.GetTextIssueAsync() ?? "#ticket_issue" ) : "#ticket_issue",
                        "#issue please fill in required fields and start transition again" );
                }
            }
        }

        public IEnumerable<View> GetValidationSubmitElements()
        {
            return this._validation_submit_elements;
        }

        public IEnumerable<(string, View)> GetElements()
        {
            // Pairs each view with its field name, which is empty for infos without a field; infos
            // without a view, such as transition-button entries, are skipped.
            return this._form_control_infos.Select( o => (o.Field?.field_name ?? string.Empty, o.View) ).Where( o => o.Item2 != null );
        }

        public bool HandleBackButtonPressed()
        {
            // With changed fields, a confirm dialog opens and true (handled) is returned at once.
            // On yes, blockBackButton is lowered around NavigateBack, so a back request reaching
            // this method during it passes through; it is then raised again. With no changes,
            // false lets navigation proceed.
            if ( blockBackButton && _issue.GetChangedFieldCount() > 0 )
            {
                ConfirmDialogParameters parameters = new ConfirmDialogParameters( _window_context )
                {
                    Title = "#edit ticket_issue",
                    Message = "#issue do you want to leave survey without saving",
                    ButtonConfirm = "#yes",
                    ButtonCancel = "#no"
                };
                parameters.HandleResult = ( res ) =>
                {
                    if ( res )
                    {
                        blockBackButton = false;
                        _window_context.GetNavigation().NavigateBack();
                        blockBackButton = true;
                    }
                };
                Dialogs.OpenConfirmDialog( parameters );
                return true;
            }
            return false;
        }

        public async Task WhenAppearingAsync()
        {
            // Rules are re-applied each time the page appears, so visibility reflects the current
            // data.
            await this._applyRulesAsync();
        }

        public async Task WhenDisappearingAsync()
        {
            // Pending loads and deferred tasks finish before the issue may be deleted below.
            await FinishPendingTasksAsync();

            // An issue never saved through TriggerSaveAsync, such as one created by save-and-new
            // and then left, keeps the flag at 1 and is saved as deleted.
            if ( this._issue._is_not_yet_explicitly_saved == 1 )
            {
                // do not save from data...
                this._issue.is_deleted = 1;
                await this._issue.SaveAsync();
            }
        }

        // IPhotoControlRowParent
        int IPhotoControlRowParent.GetRowHeight()
        {
            // Half the page width, truncated to int: a page 361.8 wide gives 180.9, returned as
            // 180.
            return ( int ) ( _window_context.GetPageBounds().Width * 0.5 );
        }

        int IPhotoControlRowParent.GetRowWidth()
        {
            // Row width uses the device's screen width rather than the page bounds used for the
            // row height.
            return _wrapper.Get<ALVITIA.DeviceInformation.IDeviceService>().ScreenWidth;
        }

        float IPhotoControlRowParent.GetImageWidth()
        {
            return 0.4f;
        }

        public Aspect GetImageAspect()
        {
            return Aspect.AspectFill;
        }

        // callbacks
        private async Task _updateSelectIssueInIssueGroup( OptionSelectedEventArgs e )
        {
            // _issue ist jetzt wahrscheinlich das falsche, brauche neues issue!
            var issue = _wrapper.Get<TicketIssueService>().GetById( _issue.server_id, ( RowIdentifier ) e.NewOptionKey );
            // The option key is the chosen linked issue's id on this server; that issue is looked
            // up and handed to the container to load.
            await _container.LoadIssueAsync( issue );
        }

        private Task _updateIssueTitle( TextChangedEventArgs e )
        {
            // Edits write to the issue immediately and mark the field changed; nothing is
            // persisted until TriggerSaveAsync.
            _issue.ticket_issue_title = e.NewTextValue;
            _issue.MarkFieldChanged( "ticket_issue_title" );
            return Task.CompletedTask;
        }

        private Task _updateIssueDescription( TextChangedEventArgs e )
        {
            // Same immediate write and change marking for the description.
            _issue.ticket_issue_description = e.NewTextValue;
            _issue.MarkFieldChanged( "ticket_issue_description" );
            return Task.CompletedTask;
        }

        private OptionKey _getUserAssigneeOptionKey()
        {
            // Read each time the select box needs its selected key, so it always reflects the
            // issue's current assignee.
            return ( OptionKey ) _issue.ticket_issue_user_id_assignee;
        }

        private void _updateUserAssignee( OptionSelectedEventArgs e )
        {
            // Changing the assignee also stamps ticket_issue_time_assigned with the current time;
            // only the assignee field is marked changed.
            _issue.ticket_issue_user_id_assignee = ( RowIdentifier ) e.NewOptionKey;
            _issue.ticket_issue_time_assigned = UnixTimestamp.Now;
            _issue.MarkFieldChanged( "ticket_issue_user_id_assignee" );
        }

        //
        public async Task TriggerSaveAsync( bool always_copy_shared_fields = false )
        {
            // handle shared fields
            if ( _issue.ticket_issue_ticket_issue_group_id != 0 )
            {
                // Only grouped issues get shared-field handling. Changed IField values shared on
                // edit are split: those asking for confirmation go through a dialog, the rest are
                // copied at once, and always_copy_shared_fields moves them all into the no-dialog
                // set. With two such fields, one asking confirmation: false copies one now and
                // asks about the other; true copies both.
                var changed_fields = _issue.GetChangedFields().Select( f => f.Value ).OfType<IField>().ToArray();
                var changed_fields_shared_need_dialog = changed_fields.Where( f => f.field_is_shared_on_edit && f.field_is_shared_ask_confirmation && !always_copy_shared_fields );
                var changed_fields_shared_no_dialog = changed_fields.Where( f => f.field_is_shared_on_edit && ( !f.field_is_shared_ask_confirmation || always_copy_shared_fields ) );

                if ( changed_fields_shared_no_dialog.Any() )
                {
                    Log.Debug( "Copy changed shared fields that don't need confirmation..." );
                    _copySharedFields( changed_fields_shared_no_dialog );
                }
                else
                {
                    Log.Debug( "There are no changed shared fields that don't need confirmation..." );
                }

                if ( changed_fields_shared_need_dialog.Any() )
                {
                    Log.Debug( "Copy changed shared fields that need confirmation..." );

                    // The dialog message is the result of the type issue's confirm-copy code, with
                    // a keyed fallback when that result is null or empty.
                    var title_result = ExpressionHelper.ToString( await ExpressionInterpreter.EvaluateCodeAsync( this._makeNewContext( new ExpressionSource()
                    {
                        CodeTableName = _type_issue.Table.TableName,
                        CodeColumnName = "ticket_type_issue_text_shared_fields_confirm_copy",
                        CodeEntityId = _type_issue.id,
                    }, null ), _type_issue.ticket_type_issue_text_shared_fields_confirm_copy ) );

                    var message = title_result?.NullIfEmpty() ?? "#issue do you really want to sync fields to linked issues".Translate();
                    // Users holding any of these roles also see the names of both field sets
                    // appended to the message.
                    if ( _wrapper.AuthenticationDetails.CurrentUser.HasRole( "root", "app-admin", "app-debug", "ticket-admin", "ticket-debug" ) )
                    {
                        message += "\n\nShared fields with confirmation: " + changed_fields_shared_need_dialog.Select( f => f.field_name ).Join( "," );
                        message += "\n\nShared fields without confirmation: " + changed_fields_shared_no_dialog.Select( f => f.field_name ).Join( "," );
                    }

                    // The dialog answers through a callback, so a TaskCompletionSource turns that
                    // answer into an awaitable; the save does not continue until the user has
                    // answered.
                    var tcs_dialog = new TaskCompletionSource<bool>();
                    ConfirmDialogParameters parameters;
                    parameters = new ConfirmDialogParameters( _window_context )
                    {
                        Title = ( await _type_issue.GetTextIssuesInIssueGroupAsync() ) ?? "#linked issues",
                        Message = message,
                        ButtonConfirm = "#yes",
                        ButtonCancel = "#no"
                    };
                    parameters.HandleResult = ( res ) =>
                    {
                        if ( res )
                        {
                            _copySharedFields( changed_fields_shared_need_dialog );
                        }
                        else
                        {
                            // On no, the confirmation fields are copied back from the linked
                            // issues, except those allowing inconsistency, which keep this issue's
                            // differing value.
                            _revertSharedFields( changed_fields_shared_need_dialog.Where( f => !f.field_is_shared_allow_inconsistency ).ToImmutableArray() );
                        }
                        tcs_dialog.SetResult( true );
                    };
                    Dialogs.OpenConfirmDialog( parameters );
                    await tcs_dialog.Task;
                }
                else
                {
                    Log.Debug( "There are no changed shared fields that need confirmation..." );
                }
            }

            // Off the main thread: clears the not-yet-saved flag, stamps the modifier and
            // modification time, saves, then runs the saved hook.
            await Task.Run( async () =>
            {
                // no saving required if explicitly not required => in order to avoid IssueGroups without any issues at all, if user don't explicitly want to save...
                _issue._is_not_yet_explicitly_saved = 0;
                _issue.ticket_issue_user_id_modifier = _wrapper.AuthenticationDetails.CurrentUser.user_ids[() => _issue.server_id];
                _issue.ticket_issue_time_modified = UnixTimestamp.Now;

                await _issue.SaveAsync();

                // _handle_saved lives in the container. It is invoked off the main thread, right
                // after the save; a container that was given none (the edit page's) runs without.
                await ( _handle_saved?.ExecuteAsync( _issue ) ?? Task.CompletedTask );
            } );

            // Validation reruns on the main thread after each save, refreshing the changed-field
            // counter and continuing any pending group-transition step.
            await MainThread.Of( _wrapper ).InvokeOnMainThreadAsync( async () =>
            {
                await ALVITIA.Forms.Properties.ViewValidation.TriggerValidationAsync( this );
            } );
        }

        private void _copySharedFields( IEnumerable<IField> value )
        {
            // Copies each field's string value from this issue to every linked issue; the linked
            // issues are changed in memory and this method does not save them.
            var shared_fields = value.ToImmutableArray();
            foreach ( TicketIssueModel linked_issue in _issue.GetLinkedIssues() )
            {
                Log.Debug( $"Copy shared fields from issue {_issue.id} to linked issue {linked_issue.id}:" );
                foreach ( IField c in shared_fields )
                {
                    Log.Debug( $"Copy shared field {c.field_id} \"{c.field_name}\" from issue {_issue.id} to linked issue {linked_issue.id}" );
                    linked_issue.SetString( c, _issue.GetString( c ) );
                }
            }
        }

        private void _revertSharedFields( IEnumerable<IField> value )
        {
            // Opposite direction: sets this issue's value from each linked issue in turn, so with
            // several linked issues the last one's value wins.
            var shared_fields = value.ToImmutableArray();
            foreach ( TicketIssueModel linked_issue in _issue.GetLinkedIssues() )
            {
                Log.Debug( $"Revert shared fields from linked issue {linked_issue.id} to issue {_issue.id}:" );
                foreach ( IField c in shared_fields )
                {
                    Log.Debug( $"Revert shared field {c.field_id} \"{c.field_name}\" from linked issue {linked_issue.id} to issue {_issue.id}" );
                    _issue.SetString( c, linked_issue.GetString( c ) );
                }
            }
        }

        //
        private void _error( string msg )
        {
            // Logs at fatal level and also shows the message as a text cell, so a configuration
            // error is visible on screen.
            Log.Fatal( msg );
            Add( new ResponsiveTextCell( _window_context )
            {
                Text = msg
            } );
        }
    }
}
