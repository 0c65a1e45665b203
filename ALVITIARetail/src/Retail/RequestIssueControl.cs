/*
 * Renders one request issue as an editable responsive table and carries out its saves and status
 * transitions. The constructor resolves the issue's status, type issue and form;
 * FinishCreatingAsync must then be called to load cached form data, tabs, blocks, comments, files
 * and transitions and to append the metadata, fields, optional comments and photos, and action
 * groups in that order. Saves go through TriggerSaveAsync, which copies shared fields to linked
 * issues (sometimes after a confirmation dialog), saves off the main thread and revalidates, and
 * ResultValidatePageAsync turns each validation result into the changed-fields text. Transitions
 * go from a button through a confirm or form dialog, possibly loading each unchecked linked issue
 * through the container first, before the status is changed. The container keeps the
 * saved-callback command and the linked-issue check, so both outlive the loading of another issue.
 */
using ALVITIA.DatabaseSchema;
using ALVITIA.Expressions;
using ALVITIA.Forms;
using ALVITIA.Forms.Properties;
using ALVITIA.Framework;
using ALVITIA.Models;
using ALVITIA.Standard;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace ALVITIA.Retail
{
	/// <summary>
	/// Acts as the rule executor and rule-view collection for its own form controls and as the
	/// sizing parent for photo rows, so rules and photos rendered here evaluate and lay out against
	/// this issue.
	/// </summary>
	public sealed class RequestIssueControl : ResponsiveTable, ALVITIA.Forms.IPermissionsDisable, IPhotoControlRowParent, ALVITIA.Expressions.IFormRuleViewCollection, ALVITIA.Expressions.IFormRuleExecutor
	{
		/// <summary>
		/// Owner of state shared across issue loads; the two properties below read and write it
		/// directly rather than keeping copies here.
		/// </summary>
		private readonly RequestIssueControlContainer _container;
		private readonly RequestIssueModel _issue;
		/// <summary>
		/// Status, type issue and form stay null when any link of the chain is missing;
		/// FinishCreatingAsync checks them in that order and renders only an error when one is
		/// null.
		/// </summary>
		private readonly RequestStatusModel _status;
		private readonly RequestListTypeIssueModel _type_issue;
		private readonly RequestFormModel _form;
		public RequestIssueModel Issue { get { return _issue; } }
		public bool CanAutoSave { get; set; }
		public bool IsDebug { get; set; }
		/// <summary>
		/// These snapshots are filled once by FinishCreatingAsync and only read by the render
		/// methods afterwards.
		/// </summary>
		private readonly AtomicArray<RequestFormDataModel> _form_datas = new AtomicArray<RequestFormDataModel>();
		private readonly AtomicArray<RequestFormTabModel> _form_tabs = new AtomicArray<RequestFormTabModel>();
		private readonly AtomicArray<RequestFormBlockModel> _form_blocks = new AtomicArray<RequestFormBlockModel>();
		private readonly AtomicArray<RequestCommentModel> _comments = new AtomicArray<RequestCommentModel>();
		private readonly AtomicArray<RequestFileModel> _files = new AtomicArray<RequestFileModel>();
		private readonly AtomicArray<RequestTransitionModel> _transitions = new AtomicArray<RequestTransitionModel>();
		/// <summary>
		/// Created once with the issue's server id; _makeNewContext derives a fresh context from it
		/// for every rule evaluation.
		/// </summary>
		private RequestRuleContext _rule_context;
		/// <summary>
		/// Assigned in _renderButtonsAsync; ResultValidatePageAsync writes its text, so validation
		/// results are expected only after the buttons have been rendered.
		/// </summary>
		private ResponsiveHeaderCell _cellChangedFieldsCounter;
		/// <summary>
		/// One entry per rendered form field plus one per transition button; _applyRulesAsync runs
		/// their rule functions and GetElements exposes their views.
		/// </summary>
		private readonly List<FormControlInfo> _form_control_infos = new List<FormControlInfo>();
		/// <summary>
		/// Work queued during rendering that is only started after every group has been added;
		/// FinishCreatingAsync starts each function and moves its task to _pending_tasks.
		/// </summary>
		private readonly AtomicArray<Func<Task>> _unstarted_task_funcs = new AtomicArray<Func<Task>>();
		/// <summary>
		/// Started background work such as field loads and the assignee option load;
		/// FinishPendingTasksAsync awaits these, and WhenDisappearingAsync does so before possibly
		/// deleting the issue.
		/// </summary>
		private readonly AtomicArray<Task> _pending_tasks = new AtomicArray<Task>();
		/// <summary>
		/// Views reported by GetValidationSubmitElements: the save button, the new-linked-issue
		/// button and transition buttons whose transition requires checks.
		/// </summary>
		private readonly List<View> _validation_submit_elements = new List<View>();
		/// <summary>
		/// Cleared only around the confirmed NavigateBack call in HandleBackButtonPressed, so that
		/// navigation is not intercepted by the same changed-fields check again.
		/// </summary>
		private bool blockBackButton = true;
		public Func<RequestIssueControl, Task> ForceUpdateControlPermissionsHookAsync { get; set; }
		private AsyncCommand<RequestIssueModel> _handle_saved { get { return _container.HandleSaved; } set { _container.HandleSaved = value; } }
		private RequestTransitionCheckForLinkedIssues _transition_check_of_linked_issues { get { return _container.TransitionCheckForLinkedIssues; } set { _container.TransitionCheckForLinkedIssues = value; } }
		/// <summary>
		/// Null container or issue throws at once; a missing status, type issue or form is not an
		/// error here and is reported later by FinishCreatingAsync.
		/// </summary>
		public RequestIssueControl(IWindowContext window_context, RequestIssueControlContainer container, RequestIssueModel issue) : base(window_context)
		{
			_container = (container ?? throw new ArgumentNullException(nameof(container)));
			_issue = (issue ?? throw new ArgumentNullException(nameof(issue)));
			_status = issue.GetRequestStatus();
			_type_issue = _status?.GetRequestListTypeIssue();
			_form = _status?.GetRequestForm();
			_rule_context = (new RequestRuleContext(_wrapper, _window_context, issue.server_id, default(ExpressionSource), issue));
			base.Padding = new Thickness(10, 10, 10, 10);
			base.Spacing = 10;
		}
		/// <summary>
		/// Each missing piece produces a single error cell and stops rendering; for example an
		/// issue without a valid status shows only the status message and gets no fields, buttons
		/// or validation.
		/// </summary>
		public async Task FinishCreatingAsync()
		{
			if (_status == null)
			{
				_error(TranslationExtensions.Translate("#issue doesnt have a valid status: ") + $"#{_issue.id} (request_issue_request_status_id = {_issue.request_issue_request_status_id})");
			}
			else if (_type_issue == null)
			{
				_error(TranslationExtensions.Translate("#issue status doesnt have a valid type issue: ") + $"#{_status.id} '{_status.request_status_title}'");
			}
			else if (_form == null)
			{
				_error(TranslationExtensions.Translate("#issue status doesnt have a valid form: ") + $"#{_status.id} '{_status.request_status_title}'");
			}
			else
			{
				// Form data rows are matched by form id and the issue's server id; with none there
				// is nothing to render, so the error replaces the whole form.
				_form_datas.ReplaceWith(_wrapper.Get<RequestFormDataService>().CachedData.GetBy((RequestFormDataModel tfd) => tfd.request_form_data_request_form_id == _form.id && tfd.server_id == _issue.server_id));
				if (_form_datas.Length == 0)
				{
					_error(TranslationExtensions.Translate("#form doesnt have any form datas: ") + $"#{_form.id} '{_form.request_form_title}'");
				}
				else
				{
					_form_tabs.ReplaceWith(_wrapper.Get<RequestFormTabService>().CachedData.GetBy((RequestFormTabModel tfd) => tfd.request_form_tab_request_form_id == _form.id && tfd.server_id == _issue.server_id));
					_form_blocks.ReplaceWith(_wrapper.Get<RequestFormBlockService>().CachedData.GetBy((RequestFormBlockModel tfd) => tfd.request_form_block_request_form_id == _form.id && tfd.server_id == _issue.server_id));
					// Only comments not tied to a field (field id 0) are listed in the comments
					// group.
					_comments.ReplaceWith((from tc in _wrapper.Get<RequestCommentService>().GetBy((RequestCommentModel tc) => (long)tc.request_comment_request_issue_id == (long)_issue.id && tc.server_id == _issue.server_id) where tc.request_comment_request_field_id == 0 select tc));
					// Files are filtered the same way: only those with field id 0 become photo
					// rows.
					_files.ReplaceWith((from tf in _wrapper.Get<RequestFileService>().GetBy((RequestFileModel tf) => (long)tf.request_file_request_issue_id == (long)_issue.id && tf.server_id == _issue.server_id) where tf.request_file_request_field_id == 0 select tf));
					// All transitions of the type issue are loaded here; _renderButtonsAsync
					// narrows them to the ones offered as buttons for the current status.
					_transitions.ReplaceWith(_wrapper.Get<RequestTransitionService>().GetBy((RequestTransitionModel tc) => (long)tc.request_transition_request_type_issue_id == (long)_type_issue.id && tc.server_id == _issue.server_id));
					// Each render method appends its own group, so this call order is also the
					// on-screen order of the groups.
					await _renderMetadataAsync();
					await _renderFieldsAsync();
					if (_type_issue.request_type_issue_has_comments != 0)
					{
						await _renderCommentsAsync();
					}
					if (_type_issue.request_type_issue_has_photos != 0)
					{
						await _renderPhotosAsync();
					}
					// Buttons are rendered last, which also creates the changed-fields counter
					// cell that validation results update.
					await _renderButtonsAsync();
					// Iterates a snapshot, so removing each function while looping does not
					// disturb the enumeration; every started task is kept in _pending_tasks.
					foreach (Func<Task> task_func in _unstarted_task_funcs.ImmutableArray)
					{
						bool removed = _unstarted_task_funcs.Remove(task_func);
						_pending_tasks.Add(task_func());
					}
					// Permissions are refreshed only once the control is attached to a page and
					// every control has been created.
					BasePageControl page = _findPage(this);
					if (page != null)
					{
						await page.ForceUpdateControlPermissionsAsync();
					}
					// Fire-and-forget validation; its outcome reaches ResultValidatePageAsync,
					// which sets the counter text and may resume a linked-issue transition.
					ViewValidation.TriggerValidationAsync(this, ALVITIA.Forms.Properties.ValidationReason.Programmatic).Forget();
				}
			}
		}
		/// <summary>
		/// Walks up the Parent chain starting with the control itself and returns the first page
		/// found, or null when the control is not attached under one.
		/// </summary>
		private static BasePageControl _findPage(VisualElement control)
		{
			for (VisualElement ve = control; ve != null; ve = ve.Parent as VisualElement)
			{
				if (ve is BasePageControl bpc)
				{
					return bpc;
				}
			}
			return null;
		}
		private async Task _renderMetadataAsync()
		{
			CollapseBody collapsebody = new CollapseBody(_window_context);
			// For grouped type issues with linked issues, a select box lists them by header name;
			// choosing one loads that issue through the container.
			if (_type_issue.request_type_issue_has_group != 0)
			{
				IReadOnlyList<RequestIssueModel> linked_issues = _issue.GetLinkedIssues();
				if (linked_issues.Count != 0)
				{
					// Header names are resolved one issue after the other, and the resulting array
					// is captured by the option source below.
					var linked_issues_options = await linked_issues.ToAsyncEnumerable()
						.SelectAwait(async li => Option.From((OptionKey)li.id, await li.GetHeaderNameAsync()))
						.ToArrayAsync();
					// The type issue's own text for linked issues is used when present, otherwise
					// the fallback label.
					collapsebody.Add(new ResponsiveHeaderCell(_window_context)
					{
						Text = (await _type_issue.GetTextIssuesInIssueGroupAsync() ?? "#linked issues: ")
					});
					collapsebody.Add(new ResponsiveDataCell(_window_context)
					{
						Content = (new SelectBox(_window_context)
						{
							Source = OptionSource.Create(() => linked_issues_options, () => (OptionKey)0L),
							OptionSelectedCommand = new AsyncCommand<OptionSelectedEventArgs>(_selectLinkedIssueAsync)
						})
					});
				}
			}
			collapsebody.Add(new ResponsiveHeaderCell(_window_context)
			{
				Text = "#request_type_issue_title: "
			});
			collapsebody.Add(new ResponsiveTextCell(_window_context)
			{
				Text = _type_issue.request_type_issue_title
			});
			ResponsiveHeaderCell cell_title_header = new ResponsiveHeaderCell(_window_context)
			{
				Text = "#request_issue_title:"
			};
			collapsebody.Add(cell_title_header);
			TextEditControl text_issue_title = new TextEditControl(_window_context)
			{
				Text = _issue.request_issue_title
			};
			// Every keystroke writes the title into the issue and marks it changed, so the
			// changed-field count tracks edits immediately.
			text_issue_title.TextChangedCommand = new AsyncCommand<TextChangedEventArgs>(_onIssueTitleChangedAsync);
			ResponsiveDataCell cell_title = new ResponsiveDataCell(_window_context)
			{
				Content = text_issue_title
			};
			collapsebody.Add(cell_title);
			// Only the exact value 1 shows the title; any other value, for example 2, hides the
			// header and editor and takes the editor out of validation.
			if (_type_issue.request_type_issue_has_title == 1)
			{
				DeclarationScope.IsVisible[cell_title_header] = true;
				DeclarationScope.IsVisible[text_issue_title] = true;
				DeclarationScope.IsValidatable[text_issue_title] = ALVITIA.Forms.Properties.Validatability.Validatable;
			}
			else
			{
				DeclarationScope.IsVisible[cell_title_header] = false;
				DeclarationScope.IsVisible[text_issue_title] = false;
				DeclarationScope.IsValidatable[text_issue_title] = ALVITIA.Forms.Properties.Validatability.None;
			}
			ResponsiveHeaderCell cell_description_header = new ResponsiveHeaderCell(_window_context)
			{
				Text = "#request_issue_description:"
			};
			collapsebody.Add(cell_description_header);
			TextEditMultilineControl editor_description = new TextEditMultilineControl(_window_context)
			{
				Text = _issue.request_issue_description,
				HeightRequest = 125
			};
			// Description edits are written through to the issue the same way as the title.
			editor_description.TextChangedCommand = new AsyncCommand<TextChangedEventArgs>(_onIssueDescriptionChangedAsync);
			ResponsiveDataCell cell_description = new ResponsiveDataCell(_window_context)
			{
				Content = editor_description
			};
			collapsebody.Add(cell_description);
			// Same rule as the title: only the value 1 shows the description and makes it
			// validatable.
			if (_type_issue.request_type_issue_has_description == 1)
			{
				DeclarationScope.IsVisible[cell_description_header] = true;
				DeclarationScope.IsVisible[editor_description] = true;
				DeclarationScope.IsValidatable[editor_description] = ALVITIA.Forms.Properties.Validatability.Validatable;
			}
			else
			{
				DeclarationScope.IsVisible[cell_description_header] = false;
				DeclarationScope.IsVisible[editor_description] = false;
				DeclarationScope.IsValidatable[editor_description] = ALVITIA.Forms.Properties.Validatability.None;
			}
			collapsebody.Add(new ResponsiveHeaderCell(_window_context)
			{
				Text = "#request_status_title: "
			});
			collapsebody.Add(new ResponsiveTextCell(_window_context)
			{
				Text = _status.request_status_title
			});
			if (!_issue.IsSavedLocally && (long)_issue.request_issue_user_id_creator > 0)
			{
				_issue.request_issue_user_id_creator = _wrapper.AuthenticationDetails.CurrentUser.user_ids[() => _issue.server_id];
				_issue.MarkFieldChanged("request_issue_user_id_creator");
			}
			if (!_issue.IsSavedLocally && (long)_issue.request_issue_user_id_modifier > 0)
			{
				_issue.request_issue_user_id_modifier = _wrapper.AuthenticationDetails.CurrentUser.user_ids[() => _issue.server_id];
				_issue.MarkFieldChanged("request_issue_user_id_modifier");
			}
			collapsebody.Add(new ResponsiveHeaderCell(_window_context)
			{
				Text = "#timestamp created: "
			});
			// The creator is looked up in the cached users by the issue's server id and creator
			// id, and the text goes below the locally formatted creation time.
			collapsebody.Add(new ResponsiveTextCell(_window_context)
			{
				Text = ((UnixTimestamp)_issue.request_issue_time_created).FormatLocal("", "", null) + " \n" + TranslationExtensions.Translate("#by: ") + Table.ToLabelLong(Wrapper.Get<UserService>().CachedData.GetById(_issue.server_id, _issue.request_issue_user_id_creator), "null"),
				TextHeightRequest = AppStyleBase.BaseElementHeight * 1.5
			});
			collapsebody.Add(new ResponsiveHeaderCell(_window_context)
			{
				Text = "#timestamp modified: "
			});
			// The modifier line is built the same way from the modification time and the modifier
			// id.
			collapsebody.Add(new ResponsiveTextCell(_window_context)
			{
				Text = ((UnixTimestamp)_issue.request_issue_time_modified).FormatLocal("", "", null) + " \n" + TranslationExtensions.Translate("#by: ") + Table.ToLabelLong(Wrapper.Get<UserService>().CachedData.GetById(_issue.server_id, _issue.request_issue_user_id_modifier), "null"),
				TextHeightRequest = AppStyleBase.BaseElementHeight * 1.5
			});
			ResponsiveHeaderCell cell_assignee_title = new ResponsiveHeaderCell(_window_context)
			{
				Text = "#request_issue_user_id_assignee: "
			};
			collapsebody.Add(cell_assignee_title);
			// Assignee picker with a searchable selection dialog; its options are filled later by
			// the queued task below.
			SelectBox data_control = new SelectBox(_window_context)
			{
				SelectDialogEnabled = true,
				SelectDialogSearchBarEnabled = true,
				OptionSelectedCommand = (AsyncCommand<OptionSelectedEventArgs>)new Command<OptionSelectedEventArgs>(_selectAssignee)
			};
			// Queued rather than started here, and run on a background thread: evaluates the type
			// issue's assignee rule code with a source naming that column and entity, then keeps
			// only the User results.
			_unstarted_task_funcs.Add(() => Task.Run(async delegate
			{
				RowIdentifier user_id = _wrapper.AuthenticationDetails.CurrentUser.user_ids[() => _issue.server_id];
				object[] results = ExpressionHelper.ToDictionary(await ExpressionInterpreter.EvaluateCodeAsync(_issue.NewRuleContext(new ExpressionSource
				{
					WindowContext = _window_context,
					CodeTableName = _type_issue.Table?.TableName,
					CodeColumnName = "request_type_issue_users_assignee_rule_code",
					CodeEntityId = _type_issue.id
				}), _type_issue.request_type_issue_users_assignee_rule_code)).Values.ToArray();
				// Sort keys order users as current user "1", creator "2", current assignee "3",
				// then "4" plus an 8-digit index keeping rule order; for example A (index 0), B
				// (creator), C (current user) gives keys "400000000", "2", "1", so the list reads
				// C, B, A. A user matching several tests takes the earliest.
				List<Option> options_users_assignee = results.OfType<ALVITIA.Standard.User>()
					.Select((u, i) => (i: i, u: u))
					.OrderBy(t => t.u.user_ids.Contains(user_id) ? "1" : (t.u.user_ids.Contains(_issue.request_issue_user_id_creator) ? "2" : (t.u.user_ids.Contains(_issue.request_issue_user_id_assignee) ? "3" : $"4{t.i:00000000}")))
					.Select(t => Option.From((OptionKey)t.u.user_ids[_issue.server_id], t.u.Format(_wrapper, "", UserFormatType.LONG)))
					.ToList();
				// The option list is built off the main thread, so the select box source is
				// assigned back on the main thread.
				MainThread.Of(_wrapper).BeginInvokeOnMainThread(delegate
				{
					// The selected key is read lazily from the issue, so it follows later assignee
					// changes.
					data_control.Source = OptionSource.Create(() => options_users_assignee, () => _getSelectAssigneeOption());
				});
			}));
			ResponsiveDataCell cell_assignee = new ResponsiveDataCell(_window_context)
			{
				Content = data_control
			};
			// The header's visibility follows the select box, so hiding one hides both.
			BindingProperties.SetMaster(cell_assignee_title, data_control, ALVITIA.Forms.Properties.MasterSlaveRelationshipType.Visibility);
			collapsebody.Add(cell_assignee);
			// As with title and description, only the value 1 shows the assignee picker.
			if (_type_issue.request_type_issue_has_assignee == 1)
			{
				DeclarationScope.IsVisible[cell_assignee_title] = true;
				DeclarationScope.IsVisible[data_control] = true;
			}
			else
			{
				DeclarationScope.IsVisible[cell_assignee_title] = false;
				DeclarationScope.IsVisible[data_control] = false;
			}
			CollapseGroup group = new CollapseGroup(_window_context);
			// The metadata group is headed by the issue's header name and appended to this table
			// as the first group.
			group.Add(new CollapseHeader(_window_context)
			{
				Text = await _issue.GetHeaderNameAsync()
			});
			group.Add(collapsebody);
			Add(group);
		}
		/// <summary>
		/// Cells with a null Cell are still kept in _form_control_infos, so their rules and views
		/// take part even though nothing is added here.
		/// </summary>
		private async Task _renderFieldsAsync()
		{
			foreach (FormControlInfo info in await FormExtensions.RenderAsync(_window_context, _issue, _form_datas, _form_blocks, _form_tabs, this))
			{
				_form_control_infos.Add(info);
				if (info.Cell != null)
				{
					Add(info.Cell);
				}
			}
			// Loads start only after every cell has been added, and their tasks are collected
			// rather than awaited, so rendering does not wait for field data.
			foreach (FormControlInfo info in _form_control_infos)
			{
				if (info.View is IFormDataControl idc)
				{
					_pending_tasks.Add(idc.LoadAsync());
				}
			}
		}
		/// <summary>
		/// Awaits the tasks one at a time and removes each when it finishes; an exception from one
		/// propagates and leaves the remaining tasks in the list.
		/// </summary>
		public async Task FinishPendingTasksAsync()
		{
			foreach (Task pending_task in _pending_tasks)
			{
				await pending_task;
				bool removed = _pending_tasks.Remove(pending_task);
			}
		}
		/// <summary>
		/// Runs every rule function, including those of transition buttons, concurrently and
		/// completes when all have finished.
		/// </summary>
		private async Task _applyRulesAsync()
		{
			List<Task> tasks = new List<Task>();
			foreach (FormControlInfo cv in _form_control_infos)
			{
				Func<Task> apply_rules_func = cv.ApplyRulesFunc;
				if (apply_rules_func != null)
				{
					tasks.Add(apply_rules_func());
				}
			}
			await Task.WhenAll(tasks.ToArray());
		}
		/// <summary>
		/// Lets form controls ask for all rules to be applied again, for example after a value they
		/// depend on has changed.
		/// </summary>
		async Task ALVITIA.Expressions.IFormRuleViewCollection.TriggerApplyRulesAsync()
		{
			await _applyRulesAsync();
		}
		/// <summary>
		/// A null rule yields the caller's default; otherwise the rule is evaluated in a fresh
		/// context and converted to bool.
		/// </summary>
		async Task<bool> ALVITIA.Expressions.IFormRuleExecutor.ExecuteRuleAsync(IExpression rule, bool default_value, ExpressionSource caller, Action<IExpressionContext> context_func)
		{
			if (rule == null)
			{
				return default_value;
			}
			return ExpressionHelper.ToBool(await ExpressionInterpreter.EvaluateExpressionAsync(_makeNewContext(caller, context_func), rule));
		}
		/// <summary>
		/// The string version returns the default for a null rule and converts the evaluated value
		/// to a string otherwise.
		/// </summary>
		async Task<string> ALVITIA.Expressions.IFormRuleExecutor.ExecuteRuleAsync(IExpression rule, string default_value, ExpressionSource caller, Action<IExpressionContext> context_func)
		{
			if (rule == null)
			{
				return default_value;
			}
			return ExpressionHelper.ToString(await ExpressionInterpreter.EvaluateExpressionAsync(_makeNewContext(caller, context_func), rule));
		}
		/// <summary>
		/// Each evaluation gets its own context derived from _rule_context for the caller, with
		/// "issue" set locally; the callback runs afterwards, so it can add variables or replace
		/// "issue".
		/// </summary>
		private IExpressionContext _makeNewContext(ExpressionSource caller, Action<IExpressionContext> context_func)
		{
			IExpressionContext object_context = _rule_context.CreateNewContext(caller);
			object_context.SetVariable("issue", _issue, VariableScope.Local);
			if (context_func != null)
			{
				context_func(object_context);
			}
			return object_context;
		}
		private async Task _renderCommentsAsync()
		{
			CollapseBody collapsebody = new CollapseBody(_window_context);
			// Points to the editor cell; comment cells are inserted before it, so comments stay
			// above the editor in insertion order and new ones appear just above it.
			ResponsiveCell firstButtonCell = null;
			TextEditMultilineControl editorComment = new TextEditMultilineControl(_window_context)
			{
				HeightRequest = 125,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Placeholder = "#request_comment_text placeholder".Translate()
			};
			TextButton buttonSubmitComment = new TextButton(_window_context)
			{
				ColorType = ColorType.Primary,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Text = "#request_comment button add send".Translate()
			};
			TextButton buttonShowComment = new TextButton(_window_context)
			{
				ColorType = ColorType.Primary,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Text = "#request_comment button add show".Translate()
			};
			// Captured by both button handlers and by _setShowCommentEditor; it is the only state
			// deciding which of the two buttons is visible.
			bool isEditorShown = false;
			((LayoutButton)buttonSubmitComment).ClickedCommand = new AsyncCommand(async delegate
			{
				// The editor is hidden and the issue saved before the text is read; the text is
				// trimmed with its first letter uppercased, so "  hello " becomes "Hello", and
				// empty text creates no comment.
				isEditorShown = false;
				_setShowCommentEditor();
				await TriggerSaveAsync(false);
				string text = (editorComment.Text ?? string.Empty).Trim().UppercaseFirst();
				editorComment.Text = string.Empty;
				if (!string.IsNullOrEmpty(text))
				{
					// The comment is built and saved on a background thread with the current
					// user's id for the issue's server and the current time; its cell is added
					// after the await.
					RequestCommentModel tc = await Task.Run(async delegate
					{
						RequestCommentModel result = new RequestCommentModel(TableInstance.Create(_wrapper, _issue.server_id))
						{
							request_comment_request_issue_id = _issue.id
						};
						result.request_comment_user_id = _wrapper.AuthenticationDetails.CurrentUser.user_ids[() => _issue.server_id];
						result.request_comment_time_created = UnixTimestamp.Now;
						result.request_comment_text = text;
						await result.SaveAsync();
						return result;
					});
					_createCommentCell(tc);
				}
			});
			((LayoutButton)buttonShowComment).ClickedCommand = new AsyncCommand(delegate
			{
				// Registers a change on the issue under this name as soon as the editor is opened,
				// before any text is typed.
				_issue.MarkFieldChanged("RequestCommentModel");
				isEditorShown = true;
				_setShowCommentEditor();
				return Task.CompletedTask;
			});
			// Sizes of 100 give the editor the full row, while the header cells and buttons below
			// take half a row each.
			collapsebody.Add(firstButtonCell = new ResponsiveCell(_window_context)
			{
				Content = editorComment,
				S = 100,
				M = 100,
				L = 100
			});
			ResponsiveHeaderCell cell_button_submit_header;
			// Empty cleared header cells sit beside the buttons; their visibility is bound to the
			// buttons below, so a hidden button also hides its spacer.
			collapsebody.Add(cell_button_submit_header = new ResponsiveHeaderCell(_window_context)
			{
				Clear = true,
				S = 50,
				M = 50,
				L = 50
			});
			collapsebody.Add(new ResponsiveCell(_window_context)
			{
				Content = buttonSubmitComment,
				S = 50,
				M = 50,
				L = 50
			});
			ResponsiveHeaderCell cell_button_show_header;
			collapsebody.Add(cell_button_show_header = new ResponsiveHeaderCell(_window_context)
			{
				Clear = true,
				S = 50,
				M = 50,
				L = 50
			});
			collapsebody.Add(new ResponsiveCell(_window_context)
			{
				Content = buttonShowComment,
				S = 50,
				M = 50,
				L = 50
			});
			BindingProperties.SetMaster(cell_button_submit_header, buttonSubmitComment, ALVITIA.Forms.Properties.MasterSlaveRelationshipType.Visibility);
			BindingProperties.SetMaster(cell_button_show_header, buttonShowComment, ALVITIA.Forms.Properties.MasterSlaveRelationshipType.Visibility);
			// Starts in the hidden-editor state, so the editor is neither shown nor validated
			// until the show button is pressed.
			_setShowCommentEditor();
			foreach (RequestCommentModel comment in _comments)
			{
				_createCommentCell(comment);
			}
			CollapseGroup group = new CollapseGroup(_window_context);
			group.Add(new CollapseHeader(_window_context)
			{
				Text = "#issue header comments"
			});
			group.Add(collapsebody);
			Add(group);
			void _createCommentCell(RequestCommentModel request_comment_model)
			{
				ResponsiveHeaderCell cell_header = new ResponsiveHeaderCell(_window_context)
				{
					Text = request_comment_model.GetHeaderCellText(),
					IsMeasureContentAllowed = true
				};
				collapsebody.InsertBefore(cell_header, firstButtonCell);
				TextControl control = new TextControl(_window_context)
				{
					MarkupLanguage = MarkupLanguage.Markdown,
					HorizontalOptions = LayoutOptions.FillAndExpand,
					Text = (request_comment_model.request_comment_text ?? string.Empty).Trim().UppercaseFirst(),
					LineBreakMode = LineBreakMode.WordWrap
				};
				DeclarationScope.IsEnabled[control] = false;
				ResponsiveDataCell cell_data = new ResponsiveDataCell(_window_context)
				{
					Content = control,
					IsMeasureContentAllowed = true
				};
				collapsebody.InsertBefore(cell_data, firstButtonCell);
			}
			// While shown, the editor is required and the show button hidden; while hidden, the
			// editor is excluded from validation, so an empty hidden editor does not block saving.
			void _setShowCommentEditor()
			{
				if (isEditorShown)
				{
					DeclarationScope.IsValid[buttonSubmitComment] = false;
					DeclarationScope.IsVisible[buttonShowComment] = false;
					DeclarationScope.IsVisible[buttonSubmitComment, editorComment] = true;
					DeclarationScope.IsValidatable[editorComment] = ALVITIA.Forms.Properties.Validatability.Required;
				}
				else
				{
					DeclarationScope.IsValid[buttonSubmitComment] = true;
					DeclarationScope.IsVisible[buttonShowComment] = true;
					DeclarationScope.IsVisible[buttonSubmitComment, editorComment] = false;
					DeclarationScope.IsValidatable[editorComment] = ALVITIA.Forms.Properties.Validatability.None;
				}
			}
		}
		private async Task _renderPhotosAsync()
		{
			CollapseBody collapsebody = new CollapseBody(_window_context);
			ResponsiveCell firstButtonCell = null;
			TextButton buttonTakePhoto = new TextButton(_window_context)
			{
				ColorType = ColorType.Primary,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Text = "#new photo".Translate()
			};
			TextButton buttonPickPhoto = new TextButton(_window_context)
			{
				ColorType = ColorType.Primary,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Text = "#gallery".Translate()
			};
			((LayoutButton)buttonTakePhoto).Clicked += delegate
			{
				_takePhoto();
			};
			((LayoutButton)buttonPickPhoto).Clicked += delegate
			{
				_pickPhoto();
			};
			// The take-photo cell is the insertion anchor; photo rows go before it, so photos
			// stack above the two buttons.
			collapsebody.Add(firstButtonCell = new ResponsiveCell(_window_context)
			{
				Clear = true,
				Content = buttonTakePhoto,
				S = 50,
				M = 50,
				L = 50
			});
			collapsebody.Add(new ResponsiveCell(_window_context)
			{
				Content = buttonPickPhoto,
				S = 50,
				M = 50,
				L = 50
			});
			Log.Debug($"_files: {_files.ToJson()}");
			foreach (RequestFileModel tf in _files)
			{
				_createPhotoControl(tf);
			}
			CollapseGroup group = new CollapseGroup(_window_context);
			group.Add(new CollapseHeader(_window_context)
			{
				Text = "#issue header photos"
			});
			group.Add(collapsebody);
			Add(group);
			// Each file becomes an editable photo row in a full-width cell placed above the
			// buttons.
			void _createPhotoControl(RequestFileModel request_file_model)
			{
				ModelBasedPhotoControlRow pc = new EditablePhotoControlRow(this, _window_context, new PhotoControlEntry(request_file_model));
				collapsebody.InsertBefore(new ResponsiveCell(_window_context)
				{
					Content = pc,
					S = 100,
					M = 100,
					L = 100
				}, firstButtonCell);
			}
			void _takePhoto()
			{
				// Without an available camera the click does nothing.
				if (!CameraHelper.IsCameraAvailable(_wrapper))
				{
					return;
				}
				CameraHelper.TakePhoto(_window_context, async delegate(PhotoSavedEventArgs photo_file)
				{
					// A null result, for example a cancelled capture or pick, adds nothing.
					if (photo_file != null)
					{
						await _handlePhotoAsync((PhotoFile)photo_file);
					}
				}, default(PhotoTakeOptions));
			}
			void _pickPhoto()
			{
				CameraHelper.PickPhoto(_window_context, async delegate(PhotoSavedEventArgs photo_file)
				{
					if (photo_file != null)
					{
						await _handlePhotoAsync((PhotoFile)photo_file);
					}
				});
			}
			// Saves the issue first, then hands the photo to the server's file queue: the first
			// callback tags the local file model, the second saves the file and a RequestFileModel
			// linking its guid to this issue, then adds the photo row on the main thread.
			async Task _handlePhotoAsync(PhotoFile photo_file)
			{
				await TriggerSaveAsync();
				await QueueFileHandler.Get(_window_context, _issue.server_id).InsertAssetAsync(photo_file, delegate(IFileModel file)
				{
					_updateLocalFile(file as FileModel);
				}, async delegate(FileModel f)
				{
					await Task.Run(async delegate
					{
						await f.SaveAsync();
						RequestFileModel result = new RequestFileModel(TableInstance.Create(_wrapper, _issue.server_id))
						{
							request_file_request_issue_id = _issue.id,
							request_file_user_id = _wrapper.AuthenticationDetails.CurrentUser.user_ids[() => _issue.server_id],
							request_file_time_created = UnixTimestamp.Now,
							request_file_file_guid = f.guid
						};
						await result.SaveAsync();
						await MainThread.Of(_wrapper).InvokeOnMainThreadAsync(delegate
						{
							_createPhotoControl(result);
						});
					});
				});
			}
			// Fixed tag values for base, group and first parameter, plus the issue id in the third
			// parameter, are written onto the file model before it is queued.
			void _updateLocalFile(FileModel f)
			{
				f.file_base = "TICKET";
				f.file_group = "TICKET";
				f.file_param_1 = "PHOTO";
				f.file_param_3 = (long)_issue.id;
			}
		}
		private async Task _renderButtonsAsync()
		{
			CollapseBody collapsebody = new CollapseBody(_window_context);
			// Keeps transitions of type BUTTON, enabled in the app, whose source status is 0 (any)
			// or the current status, and whose target differs; with current status 5, source 0 and
			// target 7 is kept, while source 5 and target 5 is dropped.
			ImmutableArray<RequestTransitionModel> _transitions_possible = (from t in _transitions
																			let is_button = t.request_transition_type == "BUTTON"
																			let is_active_in_app = t.request_transition_use_in_app == 1
																			let is_available_in_state = t.request_transition_source_request_status_id == 0 || t.request_transition_source_request_status_id == _status.id
																			let is_status_change = t.request_transition_target_request_status_id_ok != _status.id
																			where is_button & is_active_in_app & is_available_in_state & is_status_change
																			select t).ToImmutableArray();
			collapsebody.Add(new ResponsiveHeaderCell(_window_context)
			{
				Text = "#request_status_title: "
			});
			// The status title shown here comes from the issue itself rather than from _status.
			collapsebody.Add(new ResponsiveTextCell(_window_context)
			{
				Text = await _issue.GetStatusTitleAsync(_window_context)
			});
			if (_transitions_possible.Length > 0)
			{
				collapsebody.Add(new ResponsiveHeaderCell(_window_context)
				{
					Text = "#issue header change status: "
				});
				// Counts rendered buttons only; from the second button on, an empty header cell is
				// inserted before each, while the first follows the change-status header.
				int i = 0;
				foreach (RequestTransitionModel transition in _transitions_possible)
				{
					RequestStatusModel status_to = transition.GetStatusTo();
					// A transition with an unknown target gets an error cell and is skipped
					// without being counted.
					if (status_to == null)
					{
						_error($"Invalid target status '{transition.request_transition_target_request_status_id_ok}' specified in transition '{transition.id}'!");
						continue;
					}
					string button_text = transition.GetButtonText();
					_ = transition.GetConfirmText();
					ResponsiveHeaderCell button_cell_header = null;
					if (i >= 1)
					{
						button_cell_header = new ResponsiveHeaderCell(_window_context)
						{
							Text = string.Empty
						};
						collapsebody.Add(button_cell_header);
					}
					// The same StyleId is used as the form element name when the button's use rule
					// is evaluated.
					string button_styleid = "button_transition_" + transition.id;
					TextButton button = new TextButton(_window_context)
					{
						StyleId = button_styleid,
						Text = button_text.Translate(),
						HorizontalOptions = LayoutOptions.FillAndExpand,
						ColorType = status_to.ColorType,
						ClickedCommand = new AsyncCommand(async delegate
						{
							// Each click discards any earlier linked-issue check, so every attempt
							// starts a new round over the group.
							_transition_check_of_linked_issues = null;
							await _attemptTransitionAsync(transition);
						})
					};
					if (button_cell_header != null)
					{
						BindingProperties.SetMaster(button_cell_header, button, ALVITIA.Forms.Properties.MasterSlaveRelationshipType.Visibility);
					}
					// The use rule is applied with the other rules by _applyRulesAsync; a
					// transition without a rule stays visible because the default is true.
					_form_control_infos.Add(new FormControlInfo
					{
						ApplyRulesFunc = async delegate
						{
							bool result = await ((IFormRuleExecutor)this).ExecuteRuleAsync(transition.GetUseRule(), true, new ExpressionSource
							{
								WindowContext = _window_context,
								FormElementName = button_styleid,
								FormEventName = "validation",
								FormPageName = GetType().Name
							}, null);
							ALVITIA.Forms.Properties.ViewProperties.SetIsVisibleScoped(button, "transition_use_rule_result", result);
						}
					});
					// Only transitions flagged to require checks are treated as submit elements
					// for validation.
					if (transition.request_transition_use_required_checks != 0)
					{
						_validation_submit_elements.Add(button);
					}
					collapsebody.Add(new ResponsiveDataCell(_window_context)
					{
						Content = button
					});
					i++;
				}
			}
			else if (IsDebug)
			{
				ResponsiveHeaderCell item = new ResponsiveHeaderCell(_window_context)
				{
					Text = "#issue no allowed transitions found"
				};
				collapsebody.Add(item);
			}
			collapsebody.Add(new ResponsiveSpaceCell(_window_context));
			collapsebody.Add(_cellChangedFieldsCounter = new ResponsiveHeaderCell(_window_context)
			{
				Always = 100,
				LineBreakMode = LineBreakMode.WordWrap,
				IsMeasureContentAllowed = true,
				Text = "#issue no changed fields.".Translate()
			});
			// The counter cell starts hidden; its text is rewritten after each validation.
			DeclarationScope.IsVisible[_cellChangedFieldsCounter] = false;
			TextButton buttonSave = new TextButton(_window_context)
			{
				StyleId = "button_save",
				Text = "#save changes".Translate(),
				HorizontalOptions = LayoutOptions.FillAndExpand,
				ColorType = ColorType.Primary,
				ClickedCommand = new AsyncCommand(async delegate
				{
					// An empty title takes the type issue's title before the issue is saved and
					// the page is left.
					if (string.IsNullOrEmpty(_issue.request_issue_title))
					{
						_issue.request_issue_title = _type_issue.request_type_issue_title;
					}
					await TriggerSaveAsync();
					await _window_context.GetNavigation().NavigateBackAsync();
				})
			};
			// The save button's visibility function always returns true, so it is never hidden by
			// rules.
			ViewProperties.SetVisibilityFunction(buttonSave, (BindableObject bindable) => true);
			_validation_submit_elements.Add(buttonSave);
			collapsebody.Add(new ResponsiveCell(_window_context)
			{
				Content = buttonSave
			});
			// The new-linked-issue button exists only for grouped type issues while the issue is
			// in a first status.
			if (_type_issue.request_type_issue_has_group != 0 && _status.request_status_is_first_status != 0)
			{
				// The button text comes from the type issue's text code; a null or empty result
				// falls back to the translated label.
				string button_text2 = ExpressionHelper.ToString(await ExpressionInterpreter.EvaluateCodeAsync(_makeNewContext(new ExpressionSource
				{
					CodeTableName = _type_issue.Table.TableName,
					CodeColumnName = "request_type_issue_text_shared_fields_create_another",
					CodeEntityId = _type_issue.id
				}, null), _type_issue.request_type_issue_text_shared_fields_create_another))?.NullIfEmpty() ?? "#issue new linked issue".Translate();
				TextButton buttonNewLinkedIssue = new TextButton(_window_context)
				{
					StyleId = "button_save_and_new_linked_issue",
					Text = button_text2,
					HorizontalOptions = LayoutOptions.FillAndExpand,
					ColorType = ColorType.Primary,
					ClickedCommand = new AsyncCommand(async delegate
					{
						if (string.IsNullOrEmpty(_issue.request_issue_title))
						{
							_issue.request_issue_title = _type_issue.request_type_issue_title;
						}
						// An issue without a group gets a newly saved group first, so the
						// following save runs the shared-field logic, which only applies to
						// grouped issues.
						if (_issue.request_issue_request_issue_group_id == 0L)
						{
							RequestIssueGroupModel issue_group = await Task.Run(async delegate
							{
								RequestIssueGroupModel result = new RequestIssueGroupModel(TableInstance.Create(_wrapper, _issue.server_id));
								await result.SaveAsync();
								return result;
							});
							_issue.request_issue_request_issue_group_id = issue_group.id;
						}
						// Forcing shared-field copying moves fields that would ask for
						// confirmation into the copied set, so no dialog appears here.
						await TriggerSaveAsync(always_copy_shared_fields: true);
						// The new issue joins the same group, status and shop and is flagged as
						// not yet explicitly saved, so WhenDisappearingAsync marks it deleted if
						// it is left without a save.
						RequestIssueModel request_issue_model = await Task.Run(async delegate
						{
							RequestIssueModel new_linked_issue = new RequestIssueModel(TableInstance.Create(_wrapper, _issue.server_id))
							{
								_is_not_yet_explicitly_saved = 1u,
								request_issue_request_issue_group_id = _issue.request_issue_request_issue_group_id,
								request_issue_request_status_id = _status.id,
								request_issue_shop_id = _issue.request_issue_shop_id,
								request_issue_user_id_creator = _wrapper.AuthenticationDetails.CurrentUser.user_ids[() => _issue.server_id],
								request_issue_time_created = UnixTimestamp.Now,
								request_issue_user_id_modifier = _wrapper.AuthenticationDetails.CurrentUser.user_ids[() => _issue.server_id],
								request_issue_time_modified = UnixTimestamp.Now
							};
							await new_linked_issue.SaveAsync();
							// Fields shared on create are read from the field service, up to 10000
							// of them, and their values are copied from this issue to its linked
							// issues.
							IEnumerable<IField> changed_shared_fields = from f in _wrapper.Get<RequestFieldService>().GetAll(10000)
																		where f.field_is_shared_on_create
																		select f;
							if (changed_shared_fields.Any())
							{
								Log.Debug("Copy shared fields on create...");
								_copySharedFields(changed_shared_fields);
							}
							else
							{
								Log.Debug("There are no shared fields on create.");
							}
							return new_linked_issue;
						});
						await _container.LoadIssueAsync(request_issue_model);
					})
				};
				ViewProperties.SetVisibilityFunction(buttonNewLinkedIssue, (BindableObject bindable) => true);
				_validation_submit_elements.Add(buttonNewLinkedIssue);
				collapsebody.Add(new ResponsiveCell(_window_context)
				{
					Content = buttonNewLinkedIssue
				});
			}
			CollapseGroup group = new CollapseGroup(_window_context);
			group.Add(new CollapseHeader(_window_context)
			{
				Text = "#issue header actions"
			});
			group.Add(collapsebody);
			Add(group);
		}
		/// <summary>
		/// A target status that has vanished aborts with an error; otherwise a transition with its
		/// own form opens a form dialog, and one without opens a yes/no confirmation, both
		/// continuing into the linked-issue check.
		/// </summary>
		private async Task _attemptTransitionAsync(RequestTransitionModel transition)
		{
			if (transition.GetStatusTo() == null)
			{
				_error($"Invalid target status '{transition.request_transition_target_request_status_id_ok}' specified in transition '{transition.id}'!");
				return;
			}
			string button_text = transition.GetButtonText();
			string message_text = transition.GetConfirmText();
			RequestFormModel form = base.Wrapper.Get<RequestFormService>().GetById(_issue.server_id, transition.request_transition_request_form_id);
			if (form != null)
			{
				RequestIssueFormDialog dialog = new RequestIssueFormDialog(_window_context, _issue.GetShop(), _issue, transition, form)
				{
					SubmitCommand = new AsyncCommand(async delegate
					{
						await _hasCheckedTransitionAsync(transition);
					})
				};
				_window_context.GetNavigation().OpenDialog(dialog);
			}
			else
			{
				Dialogs.OpenConfirmDialog(new ConfirmDialogParameters(_window_context)
				{
					Title = button_text.Translate(),
					Message = message_text,
					ButtonConfirm = "#yes",
					ButtonCancel = "#no",
					HandleResult = async delegate(bool res)
					{
						if (res)
						{
							await _hasCheckedTransitionAsync(transition);
						}
					}
				});
			}
		}
		/// <summary>
		/// For group-wide transitions with linked issues, the check is created once and kept on the
		/// container; while unchecked issues remain, the first is loaded and the transition resumes
		/// after its next validation, and only when none remain is the status changed.
		/// </summary>
		private async Task _hasCheckedTransitionAsync(RequestTransitionModel transition)
		{
			ImmutableArray<RequestIssueModel> linked_issues = _issue.GetLinkedIssues();
			if (transition.request_transition_affects_entire_group != 0 && linked_issues.Length != 0)
			{
				if (_transition_check_of_linked_issues == null)
				{
					_transition_check_of_linked_issues = new RequestTransitionCheckForLinkedIssues(transition, _issue, linked_issues, linked_issues);
				}
				RequestIssueModel request_issue_model = _transition_check_of_linked_issues.UncheckedIssues.FirstOrDefault();
				if (request_issue_model != null)
				{
					// This flag makes ResultValidatePageAsync call _attemptTransitionAsync again
					// once the loaded issue has been validated.
					_transition_check_of_linked_issues.AfterNextValidationAttemptTransition = true;
					await _container.LoadIssueAsync(request_issue_model);
				}
				else
				{
					await _performActualTransitionAsync(transition);
				}
			}
			else
			{
				await _performActualTransitionAsync(transition);
			}
		}
		/// <summary>
		/// A transition that does not affect the group detaches the issue by zeroing its group id
		/// before the new status is saved; afterwards the page either navigates back or the
		/// container reloads, as the container prefers.
		/// </summary>
		private async Task _performActualTransitionAsync(RequestTransitionModel transition)
		{
			if (transition.request_transition_affects_entire_group == 0)
			{
				_issue.request_issue_request_issue_group_id = 0L;
			}
			RequestStatusModel status_new = transition.GetStatusTo();
			_issue.request_issue_request_status_id = status_new.id;
			await TriggerSaveAsync();
			if (_container.NavigateBackAfterTransitionChanged)
			{
				await _window_context.GetNavigation().NavigateBackAsync();
			}
			else
			{
				await _container.ReloadAsync();
			}
		}
		/// <summary>
		/// Both validation hooks always allow validation to continue.
		/// </summary>
		public Task<bool> BeforeValidatePageAsync()
		{
			return Task.FromResult(true);
		}
		public Task<bool> AfterValidatePageAsync()
		{
			return Task.FromResult(true);
		}
		/// <summary>
		/// An invalid result overrides the count; otherwise 1 changed field uses the singular text
		/// and for example 3 uses the plural text with "{0}" replaced by "3".
		/// </summary>
		public async Task ResultValidatePageAsync(ViewValidationResult validation_result)
		{
			bool is_valid = validation_result.Result;
			int changed_field_count = _issue.GetChangedFieldCount();
			string counter_text;
			if (!is_valid)
			{
				counter_text = "#issue there are invalid fields so no saving possible".Translate();
			}
			else if (changed_field_count == 1)
			{
				counter_text = "#issue one changed field:".Translate().Replace("{0}", changed_field_count.ToString());
			}
			else if (changed_field_count > 1)
			{
				counter_text = "#issue {0} changed fields:".Translate().Replace("{0}", changed_field_count.ToString());
			}
			else
			{
				counter_text = "#issue no changed fields.".Translate();
			}
			_cellChangedFieldsCounter.Text = counter_text;
			RequestTransitionCheckForLinkedIssues check = _transition_check_of_linked_issues;
			// The flag is cleared before acting, so a pending group transition is attempted at
			// most once per validation; a valid issue restarts the transition, an invalid one
			// shows a message instead.
			if (check != null && check.AfterNextValidationAttemptTransition)
			{
				check.AfterNextValidationAttemptTransition = false;
				if (is_valid)
				{
					await _attemptTransitionAsync(check.Transition);
				}
				else
				{
					// The message title falls back to a generic label when the type issue or its
					// text is missing.
					string title = (_type_issue != null) ? await _type_issue.GetTextIssueAsync() : null;
					Dialogs.OpenMessageBox(_window_context, title ?? "#request_issue", "#issue please fill in required fields and start transition again");
				}
			}
		}
		private Task _onIssueTitleChangedAsync(TextChangedEventArgs e)
		{
			_issue.request_issue_title = e.NewTextValue;
			_issue.MarkFieldChanged("request_issue_title");
			return Task.CompletedTask;
		}
		private Task _onIssueDescriptionChangedAsync(TextChangedEventArgs e)
		{
			_issue.request_issue_description = e.NewTextValue;
			_issue.MarkFieldChanged("request_issue_description");
			return Task.CompletedTask;
		}
		/// <summary>
		/// Stores the chosen user id and stamps the assignment time with the current time.
		/// </summary>
		private void _selectAssignee(OptionSelectedEventArgs e)
		{
			_issue.request_issue_user_id_assignee = (RowIdentifier)e.NewOptionKey;
			_issue.request_issue_time_assigned = UnixTimestamp.Now;
			_issue.MarkFieldChanged("request_issue_user_id_assignee");
		}
		/// <summary>
		/// Loads the linked issue chosen in the metadata select box by its id on the issue's
		/// server.
		/// </summary>
		private async Task _selectLinkedIssueAsync(OptionSelectedEventArgs e)
		{
			RequestIssueModel li = _wrapper.Get<RequestIssueService>().GetById(_issue.server_id, (RowIdentifier)e.NewOptionKey);
			await _container.LoadIssueAsync(li);
		}
		/// <summary>
		/// Returns the live list, so buttons added later are included.
		/// </summary>
		public IEnumerable<View> GetValidationSubmitElements()
		{
			return _validation_submit_elements;
		}
		/// <summary>
		/// Pairs each field name, empty when the entry has no field as with transition buttons,
		/// with its view, and drops entries without a view.
		/// </summary>
		public IEnumerable<(string Name, View View)> GetElements()
		{
			return from o in _form_control_infos.Select(delegate(FormControlInfo o)
				{
					string name = o.Field?.field_name ?? string.Empty;
					View view = o.View;
					return (Name: name, View: view);
				})
				where o.View != null
				select o;
		}

		private OptionKey _getSelectAssigneeOption()
		{
			return (OptionKey)_issue.request_issue_user_id_assignee;
		}
		/// <summary>
		/// Consumes the back press while the issue has changes and asks first; on confirmation it
		/// navigates back with the block lifted. Without changes it returns false and the default
		/// back handling runs.
		/// </summary>
		public bool HandleBackButtonPressed()
		{
			if (blockBackButton && _issue.GetChangedFieldCount() != 0)
			{
				Dialogs.OpenConfirmDialog(new ConfirmDialogParameters(_window_context)
				{
					Title = "#edit request_issue",
					Message = "#issue do you want to leave survey without saving",
					ButtonConfirm = "#yes",
					ButtonCancel = "#no",
					HandleResult = delegate(bool res)
					{
						if (res)
						{
							blockBackButton = false;
							_window_context.GetNavigation().NavigateBack();
							blockBackButton = true;
						}
					}
				});
				return true;
			}
			return false;
		}
		/// <summary>
		/// Rules are reapplied each time the page appears, so visibility reflects changes made
		/// elsewhere.
		/// </summary>
		public async Task WhenAppearingAsync()
		{
			await _applyRulesAsync();
		}
		/// <summary>
		/// Waits for background work, then soft-deletes an issue still flagged as not explicitly
		/// saved, such as a new linked issue left without saving; TriggerSaveAsync clears that
		/// flag.
		/// </summary>
		public async Task WhenDisappearingAsync()
		{
			await FinishPendingTasksAsync();
			if (_issue._is_not_yet_explicitly_saved == 1)
			{
				_issue.is_deleted = 1;
				await _issue.SaveAsync();
			}
		}
		int IPhotoControlRowParent.GetRowHeight()
		{
			// Photo rows are half as tall as the page is wide, and their width is the device
			// screen width.
			return (int)(_window_context.GetPageBounds().Width * 0.5);
		}
		int IPhotoControlRowParent.GetRowWidth()
		{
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
		/// <summary>
		/// Shared fields are handled only for grouped issues: changed fields shared on edit split
		/// into ask and no-ask sets; with always false, a field needing confirmation goes to ask,
		/// and with always true it moves to no-ask. Fields not shared on edit are ignored.
		/// </summary>
		public async Task TriggerSaveAsync(bool always_copy_shared_fields = false)
		{
			if (_issue.request_issue_request_issue_group_id != 0L)
			{
				// Only the changed-field values that are IField instances take part in the
				// sharing.
				IEnumerable<IField> changed_fields = _issue.GetChangedFields().Select((KeyValuePair<string, object> f) => f.Value).OfType<IField>();
				IEnumerable<IField> changed_shared_fields_ask = changed_fields.Where(f => f.field_is_shared_on_edit && f.field_is_shared_ask_confirmation && !always_copy_shared_fields);
				IEnumerable<IField> changed_shared_fields_no_ask = changed_fields.Where(f => f.field_is_shared_on_edit && (!f.field_is_shared_ask_confirmation || always_copy_shared_fields));
				if (changed_shared_fields_no_ask.Any())
				{
					Log.Debug("Copy changed shared fields that don't need confirmation...");
					_copySharedFields(changed_shared_fields_no_ask);
				}
				else
				{
					Log.Debug("There are no changed shared fields that don't need confirmation...");
				}
				if (changed_shared_fields_ask.Any())
				{
					Log.Debug("Copy changed shared fields that need confirmation...");
					string message = ExpressionHelper.ToString(await ExpressionInterpreter.EvaluateCodeAsync(_makeNewContext(new ExpressionSource
					{
						CodeTableName = _type_issue.Table.TableName,
						CodeColumnName = "request_type_issue_text_shared_fields_confirm_copy",
						CodeEntityId = _type_issue.id
					}, null), _type_issue.request_type_issue_text_shared_fields_confirm_copy))?.NullIfEmpty() ?? TranslationExtensions.Translate("#issue do you really want to sync fields to linked issues");
					// Users with any of these roles also see the names of both field sets appended
					// to the message.
					if (_wrapper.AuthenticationDetails.CurrentUser.HasRole("root", "app-admin", "app-debug", "request-admin", "request-debug"))
					{
						message = message + "\n\nShared fields with confirmation: " + StandardCollectionExtensions.Join(from f in changed_shared_fields_ask
																														  select f.field_name, ",");
						message = message + "\n\nShared fields without confirmation: " + StandardCollectionExtensions.Join(from f in changed_shared_fields_no_ask
																														  select f.field_name, ",");
					}
					// The completion source makes the save wait for the dialog; yes copies the
					// asked fields, no reverts those that do not allow inconsistency.
					TaskCompletionSource<bool> tcs_dialog = new TaskCompletionSource<bool>();
					Dialogs.OpenConfirmDialog(new ConfirmDialogParameters(_window_context)
					{
						Title = (await _type_issue.GetTextIssuesInIssueGroupAsync()) ?? "#linked issues",
						Message = message,
						ButtonConfirm = "#yes",
						ButtonCancel = "#no",
						HandleResult = delegate(bool res)
						{
							if (res)
							{
								_copySharedFields(changed_shared_fields_ask);
							}
							else
							{
								_revertSharedFields((from f in changed_shared_fields_ask
													 where !f.field_is_shared_allow_inconsistency
													 select f).ToImmutableArray());
							}
							tcs_dialog.SetResult(true);
						}
					});
					await tcs_dialog.Task;
				}
				else
				{
					Log.Debug("There are no changed shared fields that need confirmation...");
				}
			}
			// Runs off the main thread: clears the not-yet-saved flag, stamps the current user and
			// time as modifier, saves, then runs the container's saved command if one is set.
			await Task.Run(async delegate
			{
				_issue._is_not_yet_explicitly_saved = 0u;
				_issue.request_issue_user_id_modifier = _wrapper.AuthenticationDetails.CurrentUser.user_ids[() => _issue.server_id];
				_issue.request_issue_time_modified = UnixTimestamp.Now;
				await _issue.SaveAsync();
				await (_handle_saved?.ExecuteAsync(_issue) ?? Task.CompletedTask);
			});
			// Validation is triggered again on the main thread, which updates the changed-fields
			// counter through ResultValidatePageAsync.
			await MainThread.Of(_wrapper).InvokeOnMainThreadAsync(async delegate
			{
				await ALVITIA.Forms.Properties.ViewValidation.TriggerValidationAsync(this, ALVITIA.Forms.Properties.ValidationReason.Programmatic);
			});
		}
		/// <summary>
		/// Writes this issue's string value of every field into each linked issue; the linked
		/// issues are not saved here.
		/// </summary>
		private void _copySharedFields(IEnumerable<IField> value)
		{
			ImmutableArray<IField> shared_fields = value.ToImmutableArray();
			foreach (RequestIssueModel linked_issue in _issue.GetLinkedIssues())
			{
				Log.Debug($"Copy shared fields from issue {_issue.id} to linked issue {linked_issue.id}:");
				foreach (IField field in shared_fields)
				{
					Log.Debug($"Copy shared field {field.field_id} \"{field.field_name}\" from issue {_issue.id} to linked issue {linked_issue.id}");
					linked_issue.SetString(field, _issue.GetString(field));
				}
			}
		}
		/// <summary>
		/// Copies values back from linked issues into this issue; with several linked issues the
		/// last one enumerated wins, for example with L1 then L2 the value from L2 remains.
		/// </summary>
		private void _revertSharedFields(IEnumerable<IField> value)
		{
			ImmutableArray<IField> shared_fields = value.ToImmutableArray();
			foreach (RequestIssueModel linked_issue in _issue.GetLinkedIssues())
			{
				Log.Debug($"Revert shared fields from linked issue {linked_issue.id} to issue {_issue.id}:");
				foreach (IField field in shared_fields)
				{
					Log.Debug($"Revert shared field {field.field_id} \"{field.field_name}\" from linked issue {linked_issue.id} to issue {_issue.id}");
					_issue.SetString(field, linked_issue.GetString(field));
				}
			}
		}
		/// <summary>
		/// Logs the message as fatal and also shows it as a text cell appended to this table.
		/// </summary>
		private void _error(string msg)
		{
			Log.Fatal(msg);
			Add(new ResponsiveTextCell(_window_context)
			{
				Text = msg
			});
		}
	}
}
