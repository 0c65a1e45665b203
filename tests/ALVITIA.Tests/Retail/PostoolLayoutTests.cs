using ALVITIA.Retail;
using Xunit;

namespace ALVITIA.Tests.Retail
{
    public class PostoolLayoutTests
    {
        [Fact]
        public void GuidelineStatusFlagsListTheSetStatusesButNotNone()
        {
            var statuses = PostoolGuidelineStatus.CURRENT | PostoolGuidelineStatus.HISTORY;

            Assert.Equal("CURRENT,HISTORY", statuses.ToDebugString());
            Assert.Equal(string.Empty, PostoolGuidelineStatus.None.ToDebugString());
        }

        [Fact]
        public void LayoutDiagnosticsIndentNestedLinesByFourSpaces()
        {
            var debug = new PostoolLayoutDiagnostics();

            debug.Add(() => "layouts:");
            debug.AddIndent();
            debug.Add(() => "- layout 7");
            debug.RemoveIndent();
            debug.Add(() => "done");

            Assert.Equal(new[] { "layouts:", "    - layout 7", "done" }, debug.Lines);
        }
    }
}
