/*
 * Runs the app's self-test suite so that it survives crashes and restarts, by saving its progress
 * as JSON in settings around each step so a relaunch can resume from the same state. RunAsync
 * shows a debug overlay and uploads pending rows. It picks a server for the default parameters,
 * finds the enabled tests by reflection, and then handles each unfinished test in turn: it writes
 * a PENDING result row, runs the test on the main thread, polls until the test finishes, and saves
 * a DONE row. A test already marked started on entry is taken to have ended the app, and a timeout
 * restarts or exits the app. At the end rows are uploaded again, the saved state is cleared and
 * the main page is shown.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Essentials;
using MainThread = ALVITIA.Standard.MainThread;
using Xamarin.Forms;
using ALVITIA.DatabaseSchema;
using ALVITIA.Forms;
using ALVITIA.Models;
using ALVITIA.Standard;
using ALVITIA.Tests;
using ALVITIA.Threading;

namespace ALVITIA.Framework
{
    public sealed class SelfTestsRunner
    {
        readonly Wrapper _wrapper;
        readonly IWindowContext _window_context;
        readonly SelfTestsOverlay _overlay;
        /// <summary>
        /// Progress line from the state, refreshed before each test and shown beneath every task
        /// message by _updateTextAsync.
        /// </summary>
        string _progress_text;

        public SelfTestsRunner(Wrapper wrapper, IWindowContext window_context)
        {
            _wrapper = wrapper;
            _window_context = window_context;
            _overlay = new SelfTestsOverlay(wrapper, window_context);
        }

        public async Task RunAsync(SelfTestsState current_state)
        {
            await MainThread.Of(_wrapper).InvokeOnMainThreadAsync(() => {
                DebugTextControl.Get(_window_context).SetVisible(true);
                DebugOverlayControl.Get(_window_context).AddChild(_overlay);
            });

            await _saveStateAsync(current_state);
            _progress_text = current_state.GetProgressText();

            await _updateTextAsync("Upload rows...");
            await _uploadRowsAsync();
            await _updateTextAsync("Done uploading rows.");

            // Prepare server and default params
            var server = _wrapper.Get<ServerService>().GetAll()
                .Where(s => s.ServerId != ServerIdentifier.TrainingServer && s.IsAuthenticated(_wrapper))
                .FirstOrDefault();
            // Server choice falls back in order: an authenticated non-training server, then any
            // non-training server, then the default ping server; it may still be null, which the
            // next line maps to UnknownHost and an empty base URL.
            if (server == null)
            {
                server = _wrapper.Get<ServerService>().GetAll()
                    .Where(s => s.ServerId != ServerIdentifier.TrainingServer)
                    .FirstOrDefault();

                if (server == null)
                    server = _wrapper.Get<ServerService>()
                        .GetDefaultServerForPing();
            }

            var server_id = server?.ServerId ?? ServerIdentifier.UnknownHost;
            var default_params = ZendHelper.GetDefaultParams(_wrapper, server_id, server?.GetServerBaseUrl() ?? string.Empty);
            // A query string such as "a=1&b=2" becomes keys a and b, each later copied into the
            // result row as app_test_result_a and app_test_result_b.
            var default_params_coll = System.Web.HttpUtility.ParseQueryString(default_params);

            // Prepare test run directory
            Directory.CreateDirectory(Path.Combine(_wrapper.Get<IStoragePathService>()
                .GetInternalAppDirectory(),
                "test-runs",
                UnixTimestamp.Now + "_" + new Random().Next()));

            // The filter below keeps a test when its type name contains one of the allowed names,
            // so allowed "Sync" keeps a type named SyncUploadTest; a null or empty list keeps
            // every test, because a null Length makes the comparison false.
            var tests = _getTests();

            // Filter tests by allowed classes
            if (current_state.allowed_test_class_names?.Length >= 1)
                tests = tests
                    .Where(t => !current_state.allowed_test_class_names.None(cn => t.GetType().Name.Contains(cn)))
                    .ToImmutableArray();

            // Set after filtering so the progress text counts only the tests that will run.
            current_state.count_all = tests.Length;

            await _saveStateAsync(current_state);

            foreach(var definition in tests)
            {
                // On resume, tests finished in an earlier launch are skipped.
                if (current_state.IsDone(definition))
                    continue;

                bool is_restart;
                PendingSelfTest pending_self_test;
                // True when this test was marked started in an earlier launch that never marked it
                // done, meaning that launch ended during the test.
                is_restart = current_state.IsStarted(definition, out pending_self_test);
                await _saveStateAsync(current_state);

                bool restart = false;

                _progress_text = current_state.GetProgressText();

                await _updateTextAsync($"Set up test: {definition.Name}");
                // When a pending test exists, its row is reopened by id so the result lands on the
                // row created before the app ended.
                var app_test_result_model = pending_self_test != null ?
                    new AppTestResultModel(TableInstance.FromExisting(_wrapper, server_id, pending_self_test.TestId)) :
                    new AppTestResultModel(TableInstance.Create(_wrapper, server_id));

                // Keeps the original start time across restarts.
                app_test_result_model.app_test_result_time_start = pending_self_test?.TimeStart ?? UnixTimestamp.Now;
                app_test_result_model.app_test_result_app_name = Platform.ApplicationDetails.AppNameShort;
                app_test_result_model.app_test_result_app_version_build =
                    Platform.MSBuild.AppVersionBuild.ToIntegerUnsigned();
                app_test_result_model.app_test_result_status = "PENDING";
                app_test_result_model.app_test_result_is_done = 0;
                app_test_result_model.app_test_result_is_success = 0;
                app_test_result_model.app_test_result_test_name = definition.Name;
                app_test_result_model.app_test_result_test_description = definition.Description;

                foreach (string key in default_params_coll.AllKeys)
                {
                    app_test_result_model.SetPropertyValue("app_test_result_" + key, default_params_coll[key]);
                }

                // SaveAsync runs before the PendingSelfTest is built so that the latter carries
                // the row id.
                await app_test_result_model.SaveAsync();

                pending_self_test = new PendingSelfTest()
                {
                    TestId = app_test_result_model.id,
                    TimeStart = app_test_result_model.app_test_result_time_start,
                };

                var sb_log = new StringBuilder();
                bool is_done = false, outcome = false;
                await _updateTextAsync($"Run test: {definition.Name}");

                // A restarted test is not run again: is_done is already true, so polling is
                // skipped and outcome stays false.
                if (is_restart)
                {
                    var last_crash_report = FormsApplication.LastCrashReport;
                    if (last_crash_report != null)
                    {
                        sb_log.Append("Crash Report:");
                        sb_log.Append(last_crash_report);
                    }
                    else
                    {
                        // Time since time_start_of_last_step, which the state is expected to
                        // track, e.g. 12.5 seconds.
                        sb_log.Append($"The app was closed after {(UnixTimestamp.Now - current_state.time_start_of_last_step).TotalSeconds} seconds.");
                    }

                    is_done = true;
                }
                else
                {
                    // Marked started and saved before running, so if the test brings the app down
                    // the next launch finds it through IsStarted.
                    current_state.SetStarted(definition, pending_self_test);
                    await _saveStateAsync(current_state);

                    await Task.Delay(3000);
                    // Not awaited: the test runs on the main thread while this method polls the
                    // shared is_done and outcome flags, which the callbacks and catch block set.
                    Tasks.Forget(MainThread.Of(_wrapper).InvokeOnMainThreadAsync(async () => {
                        try
                        {
                            // Tests that cannot run by themselves finish at once with their
                            // ExpectedOutcome, so they always count as successful.
                            if (definition.IsExecutableByItself)
                            {
                                await definition.StartAsync(
                                    v => { is_done = true; outcome = v; },
                                    v => { sb_log.Append(v); sb_log.Append("\n"); });
                            }
                            else
                            {
                                is_done = true;
                                outcome = definition.ExpectedOutcome;
                            }
                        }
                        catch (Exception ex)
                        {
                            // An exception is logged and counts as a failed outcome.
                            sb_log.Append("\n\n");
                            sb_log.Append(ex);
                            outcome = false;
                            is_done = true;
                        }
                    }));
                }

                var sw = Stopwatch.StartNew();

                // Polls every 200 ms; the stopwatch starts after the 3 second delay, so with
                // TimoutSeconds of 30 the loop gives up about 30 seconds after the test was
                // started.
                while (!is_done)
                {
                    if (sw.Elapsed.TotalSeconds > definition.TimoutSeconds)
                    {
                        sb_log.Append($"\n\nTest has timed out after {sw.Elapsed.TotalSeconds} seconds.");
                        outcome = false;
                        is_done = true;
                        // The test may still be running on the main thread, so after saving the
                        // results the app is restarted or closed.
                        restart = true;
                        break;
                    }

                    await Task.Delay(200);
                }

                await _updateTextAsync($"Finished test: {definition.Name}");
                if (outcome)
                    sb_log.Append("\n\nTest has succeeded. ");
                else
                    sb_log.Append("\n\nTest has failed. ");

                app_test_result_model.app_test_result_status = "DONE";
                // Success means the outcome matched what was expected, so a test expected to fail
                // that does fail is stored as 1.
                app_test_result_model.app_test_result_is_success = (outcome == definition.ExpectedOutcome) ? 1u : 0u;
                app_test_result_model.app_test_result_is_done = 1;
                app_test_result_model.app_test_result_test_log = sb_log.ToString().Trim();
                app_test_result_model.app_test_result_time_stop = UnixTimestamp.Now;
                await app_test_result_model.SaveAsync();

                // SetDone is saved before any restart so the next launch skips this test.
                current_state.SetDone(definition, outcome == definition.ExpectedOutcome);
                await _saveStateAsync(current_state);

                if (restart)
                    if (!Platform.Restart()) Platform.Exit();
            }

            await _updateTextAsync("Upload rows...");
            await _uploadRowsAsync();
            await _updateTextAsync("Done.");

            // Runs on the main thread so the overlay is removed before navigating away.
            await MainThread.Of(_wrapper).InvokeOnMainThreadAsync(async () => {
                DebugTextControl.Get(_window_context).SetVisible(false);
                DebugOverlayControl.Get(_window_context).RemoveChild(_overlay);

                // A null state removes the stored JSON, so the next launch does not resume a
                // finished run.
                await _saveStateAsync(null); // Clears state

                await BuildConfig.Instance.NavigateToMainPageAsync(_window_context);
            });
        }

        /// <summary>
        /// Writes the JSON of the state, or null to clear it, under SelfTestsState on the main
        /// thread.
        /// </summary>
        async Task _saveStateAsync(SelfTestsState value)
        {
            await MainThread.Of(_wrapper).InvokeOnMainThreadAsync(() => {
                // Save state for resuming
                _wrapper.Settings().Set(
                    TestsSettings.SelfTestsState,
                    value?.ToJson());
            });
        }

        async Task _updateTextAsync(string text)
        {
            await MainThread.Of(_wrapper).InvokeOnMainThreadAsync(() => {
                // The debug text joins the current task and the progress line, e.g. "Run test: X
                // \n" followed by the progress.
                DebugTextControl.Get(_window_context).SetText(text + " \n" + _progress_text);
                _overlay.SetTextCurrentTask(text);
                _overlay.SetTextProgress(_progress_text);
            });
        }

        /// <summary>
        /// Runs the sync service's self-test upload with a logger that drops every message; returns
        /// false when the process reported a failure through its handler, and the finish is logged
        /// even if the upload throws.
        /// </summary>
        async Task<bool> _uploadRowsAsync()
        {
            try
            {
                Log.Information("Self Tests: start upload");
                var service = _wrapper.Get<SyncService>();
                // The empty lambda discards log lines, so only the failure handler conveys the
                // result.
                var logger_target = new SyncLoggerTarget((l) => { });
                var logger_collection = new SyncLoggerCollection(_window_context, logger_target);
                var process = service.GetSelfTestUploadProcess(logger_collection);
                string failure_message = null;
                process.SetHandleFailure((m) => { failure_message = m; });
                await process.RunAsync(true);
                if (failure_message != null) return false;

                return true;
            }
            finally
            {
                Log.Information("Self Tests: finished upload");
            }
        }

        /// <summary>
        /// Creates every type in the registered assemblies that is assignable to SelfTestDefinition
        /// through a constructor taking the window context; types that fail to construct, such as
        /// abstract ones, are dropped. Only top-level tests are expanded with their children, and
        /// IsEnabled is checked after expansion, so a disabled parent does not hide its enabled
        /// children.
        /// </summary>
        ImmutableArray<SelfTestDefinition> _getTests()
        {
            return
                _wrapper.GetRegisteredAssemblies()
                .SelectMany(a => a.GetTypes())
                .Where(t => typeof(SelfTestDefinition).IsAssignableFrom(t))
                .Select(t => {
                    try
                    {
                        return Activator.CreateInstance(t, _window_context) as SelfTestDefinition;
                    }
                    catch(Exception)
                    {
                        return null;
                    }
                })
                .Where(t => t != null)
                .Where(t => t.IsTopLevel)
                .SelectMany(toplevel_test => _getSelfAndChildTestsRecursive(toplevel_test))
                .Where(test => test.IsEnabled).ToImmutableArray();
        }

        /// <summary>
        /// Yields depth-first in pre-order: a test A with children B (which has child C) and D
        /// gives A, B, C, D.
        /// </summary>
        IEnumerable<SelfTestDefinition> _getSelfAndChildTestsRecursive(SelfTestDefinition test)
        {
            yield return test
                ;
            foreach (var child_test in test.GetChildTests())
            {
                foreach (var sub_child_test in _getSelfAndChildTestsRecursive(child_test))
                    yield return sub_child_test;
            }
        }
    }
}
