/*
 * Base for self-tests that show a page of visual control tests. Subclasses supply the tests
 * through _getVisualTests. _createPage turns them into a VisualTestPage and feeds that page's
 * result and log lines back into this definition.
 */
using System.Collections.Immutable;
using ALVITIA.Forms;

namespace ALVITIA.Framework
{
    internal abstract class SelfTest_FormsControls_Base : SelfTestDefinition
    {
        protected abstract System.Collections.Generic.IEnumerable<VisualTestPage.VisualTest> _getVisualTests();

        public SelfTest_FormsControls_Base(IWindowContext window_context) : base(window_context) { }

        public override string Name { get { return GetType().Name.ReplaceStart("SelfTest_", ""); } }
        public override string Description { get { return GetType().Name.ReplaceStart("SelfTest_", ""); } }
        public override bool ExpectedOutcome { get { return true; } }
        public override bool IsEnabled { get { return true; } }
        public override bool IsTopLevel { get { return false; } }
        public override bool IsExecutableByItself { get { return true; } }

        protected override BasePageControl _createPage()
        {
            // The tests are enumerated once here into an immutable array for the page. The page's
            // success or failure callback becomes SendResult(true) or SendResult(false).
            var page = new VisualTestPage(_window_context, _getVisualTests().ToImmutableArray());
            page.HandleSuccess += () => SendResult(true);
            page.HandleFailure += () => SendResult(false);
            page.HandleLog += line => AppendLog(line);
            return page;
        }
    }
}
