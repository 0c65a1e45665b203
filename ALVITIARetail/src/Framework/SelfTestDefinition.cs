using ALVITIA.Forms;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Threading.Tasks;

namespace ALVITIA.Framework
{
    /// <summary>
    /// Base class for self tests that can run in background.
    /// To be extended by any concrete test.
    /// </summary>
    public abstract class SelfTestDefinition  
    {
        protected readonly IWindowContext _window_context;
        protected readonly Wrapper _wrapper;
        private Action<bool> _send_result;
        private Action<string> _send_log;

        protected SelfTestDefinition(IWindowContext window_context)
        {
            _window_context = window_context;
            _wrapper = window_context.Wrapper;
        }

        public abstract string Name { get; }

        /// <summary>
        /// Description to be show in the app, in a self test page.
        /// </summary>
        public abstract string Description { get; }

        public string TypeName => GetType().Name;

        /// <summary>
        /// Leaf tests return an empty list by default; suites override _getChildTests.
        /// </summary>
        public IEnumerable<SelfTestDefinition> GetChildTests()
        {
            return _getChildTests();
        }

        protected virtual IEnumerable<SelfTestDefinition> _getChildTests()
        {
            return ImmutableArray<SelfTestDefinition>.Empty;
        }

        /// <summary>
        /// Whether this class of test should be run as a top-level test. Self tests can be build hierarchically so
        /// these flags are necessary. For instance a btest that checks postcondition of a mstest must be run as 
        /// a btest itself always.
        /// </summary>
        public abstract bool IsTopLevel { get; }

        /// <summary>
        /// Whether this class of tests should be enabled to run. If it's disabled then any suite that uses it will
        /// not be able to run.
        /// </summary>
        public abstract bool IsEnabled { get; }

        /// <summary>
        /// In general, some tests may be part of their parent, and must be executed along with their parent to make
        /// sense. These should be those tests whose IsExecutableByItself is false.
        /// </summary>
        public abstract bool IsExecutableByItself { get; }

        /// <summary>
        /// Indicates whether test succeeds or fails by itself.
        /// Tests that don't indicate 1) expected outcome and 2) a timeout in seconds,
        /// will hang until external or internal watchdog terminates the app.
        /// </summary>
        public abstract bool ExpectedOutcome { get; }

        public abstract int TimoutSeconds { get; }

        protected abstract BasePageControl _createPage();

        /// <summary>
        /// Stores callbacks before navigating so a page that reports during its Appeared handler
        /// can still reach the runner.
        /// </summary>
        public async Task StartAsync(Action<bool> send_result, Action<string> send_log)
        {
            _send_result = send_result;
            _send_log = send_log;

            {
                // Navigation must happen on the main thread; the awaited task completes once
                // navigation finishes, not when the test does.
                await ALVITIA.Standard.MainThread.Of(_wrapper).InvokeOnMainThreadAsync(async () =>
                {
                    await _window_context.GetNavigation().NavigateToAsync(_createPage());
                });
            }
        }

        public void SendResult(bool success)
        {
            // Triggers the self test runner continuing.
            _send_result?.Invoke(success);
            // Clearing both callbacks after the first result ignores later results and logs, so
            // the runner continues exactly once.
            _send_result = null;
            _send_log = null;
        }

        public void AppendLog(string line)
        {
            _send_log?.Invoke(line);
        }
    }
}
