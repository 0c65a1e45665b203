using System.IO;
using System.Linq;
using ALVITIA.Examples;
using ALVITIA.Web;
using ALVITIA.Web.Html;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xunit;

namespace ALVITIA.Tests.Ui
{
    public class HtmlRendererTests
    {
        /// <summary>
        /// The web host of examples/WebForms: the page goes into the browser's container with each
        /// view under its parent, plain text encoded once and Markdown as HTML; a click the browser
        /// reports ticks the check box, and the next script sends only what changed.
        /// </summary>
        [Fact]
        public void HostRendersThePageForTheBrowserAndABrowserClickTicksTheCheckBox()
        {
            // WebForms.Init installs the web platform process-wide; the other tests' platform is put
            // back afterwards (started first, so its system styles stay the ones found).
            FormsTestPlatform.Init();
            var services = Device.PlatformServices;
            var info = Device.Info;
            var ticker = Ticker.Default;
            var expression_search = ExpressionSearch.Default;
            var listeners = Log.Listeners.ToList();
            try
            {
                _hostRendersAndTakesAClick();
            }
            finally
            {
                Device.PlatformServices = services;
                Device.Info = info;
                Ticker.SetDefault(ticker);
                ExpressionSearch.Default = expression_search;
                foreach (var listener in Log.Listeners.Except(listeners).ToList())
                    Log.Listeners.Remove(listener);
            }
        }

        private static void _hostRendersAndTakesAClick()
        {
            var browser = new StringWriter();
            var host = new WebFormsHost(browser);
            host.Render("app");
            var page_script = browser.ToString();

            Assert.Contains("$( '#app' )", page_script);
            var layout_id = WebRegistrar.GetRenderer(host.Page).Html.Children.Single().HtmlId;
            Assert.Contains("html_id: '" + WebRegistrar.GetRenderer(host.Title).Html.HtmlId + "',    parent_html_id: '" + layout_id + "',    index_among_siblings: '0'", page_script);
            Assert.Contains("$o.html( \"<span><span>Baker &lt;and&gt; Sons</span></span>\" )", page_script);
            Assert.Contains("<p>Delivery <strong>confirmed</strong>?</p>", page_script);

            host.Click(host.Confirmed);
            var click_script = browser.ToString().Substring(page_script.Length);
            Assert.True(host.Confirmed.Checked);
            Assert.Contains("$o.css('background-color', \"" + host.Confirmed.ColorChecked.ToHexCss() + "\" )", click_script);
            Assert.DoesNotContain("Baker", click_script);
        }
    }
}
