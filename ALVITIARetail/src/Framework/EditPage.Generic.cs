/*
 * Provides a generic edit page for one row of type T, which runs in edit or create mode and drives
 * a save pipeline around the subclass's own SaveAsync. On initialization the row becomes the
 * BindingContext, the mode-specific setup runs, and the save button is wired to the pipeline.
 * Saving runs "prevent_saving" hooks, which can abort, then "saving" hooks, disposes the
 * load-prohibition token, snapshots the row as JSON, persists it, tracks the save, runs
 * SavedCommand, and finally runs "saved" hooks. The token is created during initialization only
 * for Model rows, and both saving and disappearing dispose it.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;
using ALVITIA.Diagnostics;
using ALVITIA.DatabaseSchema;
using ALVITIA.Expressions;
using ALVITIA.Forms;
using ALVITIA.Standard;

namespace ALVITIA.Framework
{
    /// <summary>
    /// Subclasses must supply InitializeEditModeAsync, InitializeCreateModeAsync and SaveAsync, and
    /// must assign _row before the initialization steps read it.
    /// </summary>
    public abstract class EditPage<T> : EditPage where T : class
    {
        /// <summary>
        /// Stays null unless the initialization step finds a Model row. Both a save and the
        /// Disappearing handler call Dispose on it.
        /// </summary>
        protected ModelDatabaseLoadProhibitionToken? _database_load_prohibitor = null;

        /// <summary>
        /// The constructor sets this to null, and the save pipeline dereferences it with the
        /// null-forgiving operator, so it must hold a row before any save is triggered.
        /// </summary>
        protected T? _row {
            get;
            set;
        }

        protected EditPageMode Mode {
            get;
            set;
        }

        /// <summary>
        /// Falls back to "unknown" when Tables has no name for T. Tracking calls use this value.
        /// </summary>
        protected readonly string RowTableName;

        protected EditPage(IWindowContext window_context, EditPageMode mode, string title) : base(window_context, title) {
            Mode = mode;
            RowTableName = Tables.GetTableName(typeof(T)) ?? "unknown";
            _row = null;

            // Creates the token at most once, because of the null check, and only when _row is a
            // Model, keyed by that model's unique_key.
            Initialize.Add(-10000, () => {
                if(_database_load_prohibitor == null) {
                    if(_row is Model model) {
                        _database_load_prohibitor = new ModelDatabaseLoadProhibitionToken(model.unique_key);
                    }
                }
            });

            // Releases the token, if one exists, when the page goes away without a save.
            Disappearing.Add(-1, () => {
                _database_load_prohibitor?.Dispose();
            });
        }

        protected override async Task WhenInitializingAsync() {
            await base.WhenInitializingAsync();

            try {
                // Bound before the mode-specific initialization runs, so that setup works against
                // a page already bound to the row.
                BindingContext = _row;

                if(Mode == EditPageMode.EDIT) {
                    // Rows that are not IModel are tracked with the id "unknown".
                    TrackingService.Track(TrackingState.ASYNC, "EDIT", RowTableName, (_row is IModel model ? model.id.ToString() : "unknown"));
                    await InitializeEditModeAsync();
                }
                else {
                    TrackingService.Track(TrackingState.ASYNC, "CREATE", RowTableName);
                    await InitializeCreateModeAsync();
                }

                // Hook up save button
                if(base_button_save != null) {
                    base_button_save.ClickedCommand = new AsyncCommand(async () => await TriggerSaveAsync());
                }
            } catch(Exception e) {
                Log.Error(e);
                Dialogs.OpenMessageBox(_window_context, e);
            }

            return;
        }

        public abstract Task InitializeEditModeAsync();
        public abstract Task InitializeCreateModeAsync();

        /// <summary>
        /// Fire-and-forget variant. The pipeline catches its own exceptions, so nothing escapes to
        /// the caller.
        /// </summary>
        protected void TriggerSave() {
            Tasks.Forget(_actuallySaveAsync());
        }

        protected Task TriggerSaveAsync() {
            return _actuallySaveAsync();
        }

        /// <summary>
        /// The order matters: a prevent_saving veto returns before any data is touched, and the
        /// saved hooks see the row only after SaveAsync and SavedCommand have finished.
        /// </summary>
        private async Task _actuallySaveAsync() {
            try {
                var result = await _triggerPreventSavingHookAsync(_row!);
                if(result == PreventSavingHookResult.PREVENTED) {
                    return;
                }

                // from this point on we can modify the data safely
                // it's likely that the item being modified is going to be saved to the database

                await _triggerBeforeSaveHookAsync(_row!);

                // Disposed before serialization and SaveAsync, so persistence runs without the
                // prohibition token in place.
                _database_load_prohibitor?.Dispose();

                // The JSON is captured on a thread-pool thread before SaveAsync. It is used only
                // by the debug message box below.
                var row_json = await Task.Run(() => {
                    return _row is IModel m ? m.AsJson() : _row!.AsJson();
                });

                await SaveAsync();

                // Track save
                TrackingService.Track(TrackingState.ASYNC, "SAVE", RowTableName, (_row is IModel model ? model.id.ToString() : "unknown"));

                // The row is passed to SavedCommand as object through the args type.
                if(SavedCommand != null) {
                    await SavedCommand.ExecuteAsync(new EditPageSavedEventArgs<object>(_row));
                }

                // The JSON dialog appears only for users holding one of these roles, and never in
                // test mode. It is not awaited.
                if(_wrapper.AuthenticationDetails.CurrentUser.HasRole("root", "app-admin", "app-debug") && !global::Platform.TestMode) {
                    Tasks.Forget(Task.Run(() => {
                        Dialogs.OpenMessageBox(_window_context, "Save", row_json ?? string.Empty);
                    }));
                }

                await _triggerAfterSaveHookAsync(_row!);
            } catch(Exception e) {
                Log.Fatal("Error in Save(): {0}", e);
                Dialogs.OpenMessageBox(_window_context, "Error in Save(): " + e);
            }
        }

        /// <summary>
        /// Runs every hook registered for this page and the event "prevent_saving". The first hook
        /// whose result converts to false returns PREVENTED and skips the rest. A hook that throws
        /// is logged and skipped, so it cannot block saving. With no matching hooks the result is
        /// OK.
        /// </summary>
        protected virtual async Task<PreventSavingHookResult> _triggerPreventSavingHookAsync(T row) {
            var page_name = PageType!.Value;
            var event_name = "prevent_saving";

            // nameof yields the keys "event_name" and "page_name", and each key is matched against
            // its value by a predicate.
            if(_wrapper.Get<ExpressionHookService>().TryGetHooks(out var hooks, (nameof(event_name), v => v == event_name), (nameof(page_name), v => v == page_name))) {
                foreach(var (i, hook) in hooks.Select((o, index) => (index, o))) {
                    try {
                        var hook_result = await hook.ExecuteAsync(_wrapper, new ExpressionHookParameters {
                            ServerId = ServerIdentifier.None,
                            ContextFunc = c => {
                                c.SetVariable("page_name", page_name);
                                c.SetVariable("page", this);
                                c.SetVariable("event_name", event_name);
                                c.SetVariable("row", row);
                            },
                            Caller = () => new ExpressionSource { WindowContext = _window_context, HookPageName = page_name, HookEventName = event_name }
                        });

                        // For example, a hook that evaluates to false yields PREVENTED. Only
                        // privileged users outside test mode see the warning dialog.
                        if(!ExpressionHelper.ToBool(hook_result.Result)) {
                            if(_wrapper.AuthenticationDetails.CurrentUser.HasRole("root", "app-admin", "app-debug") && !global::Platform.TestMode) {
                                Log.Warning("Saving was aborted because of hook_result being false: " + ExpressionHelper.FormatForDebugOutput(hook_result));
                                Dialogs.OpenMessageBox(_window_context, "This message is only visible for root users. Saving was aborted because of hook_result being false: " + ExpressionHelper.FormatForDebugOutput(hook_result));
                            }

                            return PreventSavingHookResult.PREVENTED;
                        }
                    } catch(Exception e) {
                        Log.Fatal(e);
                    }
                }
            }

            return PreventSavingHookResult.OK;
        }

        public abstract Task SaveAsync();

        /// <summary>
        /// Runs the "saving" hooks with the same variables; their results are ignored. Each hook
        /// has its own try block, so one failure does not stop the others.
        /// </summary>
        private async Task _triggerBeforeSaveHookAsync(T row) {
            var page_name = PageType!.Value;
            var event_name = "saving";

            if(_wrapper.Get<ExpressionHookService>().TryGetHooks(out var hooks, (nameof(event_name), v => v == event_name), (nameof(page_name), v => v == page_name))) {
                foreach(var hook in hooks) {
                    try {
                        await hook.ExecuteAsync(_wrapper, new ExpressionHookParameters {
                            ServerId = ServerIdentifier.None,
                            ContextFunc = c => {
                                c.SetVariable("page_name", page_name);
                                c.SetVariable("page", this);
                                c.SetVariable("event_name", event_name);
                                c.SetVariable("row", row);
                            },
                            Caller = () => new ExpressionSource { WindowContext = _window_context, HookPageName = page_name, HookEventName = event_name }
                        });
                    } catch(Exception e) {
                        Log.Fatal(e);
                    }
                }
            }
        }

        /// <summary>
        /// Mirrors the saving hooks for the "saved" event, run once everything else in the pipeline
        /// has succeeded.
        /// </summary>
        private async Task _triggerAfterSaveHookAsync(T row) {
            var page_name = PageType!.Value;
            var event_name = "saved";

            if(_wrapper.Get<ExpressionHookService>().TryGetHooks(out var hooks, (nameof(event_name), v => v == event_name), (nameof(page_name), v => v == page_name))) {
                foreach(var hook in hooks) {
                    try {
                        await hook.ExecuteAsync(_wrapper, new ExpressionHookParameters {
                            ServerId = ServerIdentifier.None,
                            ContextFunc = c => {
                                c.SetVariable("page_name", page_name);
                                c.SetVariable("page", this);
                                c.SetVariable("event_name", event_name);
                                c.SetVariable("row", row);
                            },
                            Caller = () => new ExpressionSource { WindowContext = _window_context, HookPageName = page_name, HookEventName = event_name }
                        });
                    } catch(Exception e) {
                        Log.Fatal(e);
                    }
                }
            }
        }

        /// <summary>
        /// Default is a no-op that subclasses may override.
        /// </summary>
        public virtual Task UpdateFromDatabaseAsync() => Task.CompletedTask;

        /// <summary>
        /// Only the save button is returned as the validation submit element.
        /// </summary>
        protected override System.Collections.Generic.IEnumerable<Xamarin.Forms.View> _getValidationSubmitElements() {
            return [base_button_save];
        }
    }

    /// <summary>
    /// Wraps the saved row; the pipeline creates it with T set to object.
    /// </summary>
    public class EditPageSavedEventArgs<T> : EventArgs where T : class
    {
        public T SavedRow { get; private set; }

        public EditPageSavedEventArgs(T saved_row) {
            SavedRow = saved_row;
        }
    }
}
