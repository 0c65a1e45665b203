/*
 * Runs visual tests on a scrolling page and adds each control and assertion result as a row of one
 * vertical stack. Each time the page appears, a background task clears the stack. It then adds a
 * headline for each test and runs that test's steps in order on the main thread. The page passes
 * itself to every step as the executor, so steps add controls and assert through it. Failed
 * assertions and tests that threw add to one error count. After all tests, that count decides
 * whether HandleSuccess or HandleFailure fires.
 */
using System;
using Xamarin.Forms;
using ALVITIA.Forms;
using ALVITIA.Standard;
using System.Collections.Immutable;
using System.Threading.Tasks;
using System.Linq;

namespace ALVITIA.Framework
{
    public sealed class VisualTestPage : PageControl, IPermissionsDisable, VisualTestPage.IVisualTestExecutor
    {

        /// <summary>
        /// Operations a step can use; each one adds rows to the same page layout.
        /// </summary>
        public interface IVisualTestExecutor
        {
            Task AddControlAsync(Xamarin.Forms.View value);
            Task AssertAsync(string description, Func<bool> predicate);
            Task AssertAsync(string description, Func<Task<bool>> predicate_async);
            Task AssertEqualAsync(string description, Func<string> expected, Func<string> actual);
        }

        /// <summary>
        /// A titled list of steps that run in the order they were added.
        /// </summary>
        public sealed class VisualTest
        {
            public string Title;
            public readonly AtomicArray<Func<IVisualTestExecutor, Task>> Steps = new AtomicArray<Func<IVisualTestExecutor, Task>>();
            /// <summary>
            /// Returns this so that steps can be chained onto one test.
            /// </summary>
            public VisualTest AddStep(Func<IVisualTestExecutor, Task> value)
            {
                Steps.Add(value);
                return this;
            }
            /// <summary>
            /// Synchronous steps are wrapped to return a completed task, so the runner awaits every
            /// step the same way.
            /// </summary>
            public VisualTest AddStep(Action<IVisualTestExecutor> value)
            {
                Steps.Add(executor => { value(executor); return Task.CompletedTask; });
                return this;
            }
        }

        private readonly static Xamarin.Forms.Color _colorRed = Xamarin.Forms.Color.FromHex("#fad9d9");
        private readonly static Xamarin.Forms.Color _colorGreen = Xamarin.Forms.Color.FromHex("#d9faea");
        private readonly static Xamarin.Forms.Color _colorBlue = Xamarin.Forms.Color.FromHex("#d9eafa");

        private readonly ImmutableArray<VisualTest> _controls_tests;
        private readonly Xamarin.Forms.StackLayout _layout;
        /// <summary>
        /// Holds failed assertions plus tests that threw. Only _clearContent resets it, at the
        /// start of each run.
        /// </summary>
        private int _count_errors = 0;
        public Action HandleSuccess;
        public Action HandleFailure;
        public Action<string> HandleLog;

        /// <summary>
        /// The tests are fixed for the page's lifetime and rerun every time it appears.
        /// </summary>
        public VisualTestPage(IWindowContext window_context, ImmutableArray<VisualTest> controls_tests) : base(window_context, "Test Controls")
        {
            _controls_tests = controls_tests;
            IsDeserializable = false;

            _layout = new StackLayout
            {
                Spacing = 10.0,
                Margin = 10.0,
                Orientation = StackOrientation.Vertical
            };
            Content = new Xamarin.Forms.ScrollView { Content = _layout };
        }

        protected override void WhenAppeared()
        {
            base.WhenAppeared();
            _startTests();
        }

        private void _clearContent()
        {
            _layout.Children.Clear();
            _count_errors = 0;
        }

        private Task _onMainThreadAsync(Action action) => _onMainThreadAsync((Func<Task>)(() => { action?.Invoke(); return Task.CompletedTask; }));

        /// <summary>
        /// Runs func on the main thread and awaits it. An exception there is caught inside the
        /// delegate and rethrown here, wrapped, so the caller's catch receives it.
        /// </summary>
        private async Task _onMainThreadAsync(Func<Task> func)
        {
            Exception ex_captured = null;
            await MainThread.Of(_wrapper).InvokeOnMainThreadAsync(async () =>
            {
                try { await func(); }
                catch (Exception ex) { ex_captured = ex; }
            });
            if (ex_captured != null)
                throw new Exception($"Tests: exception on main thread: {ex_captured}");
        }

        /// <summary>
        /// The run happens in a Task.Run task handed to Tasks.Forget, so WhenAppeared returns at
        /// once. UI changes inside go through _onMainThreadAsync.
        /// </summary>
        private void _startTests() => Tasks.Forget(Task.Run(async () =>
        {
            await _onMainThreadAsync(() => _clearContent());

            foreach (var test in _controls_tests)
            {
                Exception ex_captured = null;
                // Set before each phase so an exception message names where it happened, for
                // example 'step 2'.
                var current_action = string.Empty;

                try
                {
                    current_action = "test setup";
                    await _onMainThreadAsync(() =>
                    {
                        _layout.Children.Add(new FormHeadline(_window_context) { Text = "Test: " + test.Title });
                        HandleLog?.Invoke("Test: " + test.Title);
                    });
                    // Pauses 400 ms after the headline and after each step, so a test with 3 steps
                    // takes at least 1.6 s.
                    await Task.Delay(400);

                    current_action = "step enumeration";
                    // Pairs each step with its zero-based position, so three steps are labelled
                    // 'Step: 0' to 'Step: 2'.
                    var steps = from t in test.Steps.Select((o, i) => new { step_async = o, step_index = i }) select t;
                    foreach (var step in steps)
                    {
                        current_action = $"step {step.step_index}";
                        await _onMainThreadAsync(() =>
                        {
                            _layout.Children.Add(new TextControl(_window_context) { Text = $"Step: {step.step_index}", LineBreakMode = LineBreakMode.WordWrap });
                        });
                        // A step's assertions and added controls run on the main thread inside
                        // this call, because the page passes itself as the executor.
                        await _onMainThreadAsync(() => step.step_async(this));
                        await Task.Delay(400);
                    }

                    await _onMainThreadAsync(() =>
                    {
                        HandleLog?.Invoke("Test finished.");
                        _layout.Children.Add(new TextControl(_window_context) { Text = "Test finished.", LineBreakMode = LineBreakMode.WordWrap });
                    });
                }
                catch (Exception ex) { ex_captured = ex; }

                // An exception ends only the remaining steps of this test. It counts as one error,
                // and the loop goes on with the next test.
                if (ex_captured != null)
                    await _onMainThreadAsync(() =>
                    {
                        HandleLog?.Invoke($"Exception during '{current_action}': {ex_captured}");
                        _count_errors++;
                        _layout.Children.Add(new ContentView { BackgroundColor = _colorRed, Content = new TextControl(_window_context) { Text = $"Exception during '{current_action}': {ex_captured}", LineBreakMode = LineBreakMode.WordWrap } });
                    });
            }
            Log.Information($"Tests: Count of errors: {_count_errors}");
            HandleLog?.Invoke($"Tests: Count of errors: {_count_errors}");
            // The run succeeds when no assertion failed and no test threw, and also when the test
            // list is empty.
            if (_count_errors == 0)
                HandleSuccess?.Invoke();
            else
                HandleFailure?.Invoke();
        }));

        /// <summary>
        /// The synchronous predicate is evaluated when the async overload awaits the wrapped task.
        /// </summary>
        public async Task AssertAsync(string description, Func<bool> predicate) => await AssertAsync(description, () => Task.FromResult(predicate()));

        /// <summary>
        /// Adds its row to _layout directly, without switching threads, so it depends on being
        /// called inside a step that already runs on the main thread. A failure only raises the
        /// count and does not throw, so later steps still run.
        /// </summary>
        public async Task AssertAsync(string description, Func<Task<bool>> predicate_async)
        {
            if (await predicate_async())
            {
                var text = "Assert passed: " + description;
                Log.Information("Tests: " + text);
                HandleLog?.Invoke("Tests: " + text);
                _layout.Children.Add(new FrameControl(_window_context)
                {
                    Padding = 5.0,
                    BackgroundColor = _colorGreen,
                    Content = new TextControl(_window_context)
                    {
                        TextColorNormal = Xamarin.Forms.Color.Black,
                        Text = text,
                        LineBreakMode = LineBreakMode.WordWrap
                    }
                });
            }
            else
            {
                var text = "Assert failed: " + description;
                Log.Fatal("Tests: " + text);
                HandleLog?.Invoke("Tests: " + text);
                _layout.Children.Add(new FrameControl(_window_context)
                {
                    Padding = 5.0,
                    BackgroundColor = _colorRed,
                    Content = new TextControl(_window_context)
                    {
                        TextColorNormal = Xamarin.Forms.Color.White,
                        Text = "Assert failed: " + description,
                        LineBreakMode = LineBreakMode.WordWrap
                    }
                });
                _count_errors++;
            }
        }

        /// <summary>
        /// Steps reach this only through the interface. The control is wrapped in a blue-bordered
        /// frame and added on the main thread.
        /// </summary>
        async Task IVisualTestExecutor.AddControlAsync(Xamarin.Forms.View value)
        {
            await _onMainThreadAsync(() =>
            {
                _layout.Children.Add(new FrameControl(_window_context)
                {
                    BorderColor = Xamarin.Forms.Color.CornflowerBlue,
                    Padding = 10.0,
                    Content = value
                });
            });
        }

        /// <summary>
        /// Both values are read once, before the check, and shown in the row. For example,
        /// 'Expected: 5' and 'Actual: 4' appear on separate lines.
        /// </summary>
        public async Task AssertEqualAsync(string description, Func<string> expected, Func<string> actual)
        {
            var expected_str = expected();
            var actual_str = actual();
            await AssertAsync(description + $" \nExpected: {expected_str} \nActual: {actual_str}", () => expected_str == actual_str);
        }
    }
}
