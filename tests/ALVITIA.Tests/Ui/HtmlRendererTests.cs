using System;
using System.Collections.Concurrent;
using System.Linq;
using ALVITIA.Standard;
using ALVITIA.Web;
using ALVITIA.Web.Html;
using ALVITIA.Web.Services;
using Xunit;

namespace ALVITIA.Tests.Ui
{
    public class HtmlRendererTests
    {
        /// <summary>
        /// The browser side: keeps each queued script (no parameterless constructor, so
        /// AddFromAssembly in other tests leaves it out).
        /// </summary>
        private sealed class Browser : BaseService, IJavascriptService
        {
            public readonly ConcurrentQueue<string> Scripts;
            public Browser(ConcurrentQueue<string> scripts) => Scripts = scripts;
            public string EncryptionPassphrase => "";
            public void QueueEvaluate(string script) => Scripts.Enqueue(script);
            public string WaitEvaluate(string script, TimeSpan timeout) => "null";
        }

        /// <summary>
        /// A root fills its host, its children are created under it at their index, and only the
        /// fields changed since the last render are sent again.
        /// </summary>
        [Fact]
        public void ScriptCreatesTheTreeUnderItsHostAndResendsOnlyChangedFields()
        {
            WebMainThread.Init();
            var scripts = new ConcurrentQueue<string>();
            var wrapper = new Wrapper();
            wrapper.Services.Add<Browser, IJavascriptService>(factory: () => new Browser(scripts));
            var root = new HtmlRoot(wrapper) { RootParentHtmlId = "host" };
            var div = new HtmlDiv(wrapper);
            var text = new HtmlText(wrapper) { Text = "a<b" };
            root.Add(div);
            div.Add(text);
            HtmlRenderer.WaitRender(root);
            var script = string.Concat(scripts);

            Assert.Contains("$( '#host' )", script);
            Assert.Contains("html_id: '" + div.HtmlId + "',    parent_html_id: '" + root.HtmlId + "',    index_among_siblings: '0'", script);
            Assert.Contains("html_id: '" + text.HtmlId + "',    parent_html_id: '" + div.HtmlId + "',    index_among_siblings: '0'", script);
            Assert.Contains("$o.html( \"<span><span>a&lt;b</span></span>\" )", script);

            div.Css["color"] = "red";
            HtmlRenderer.WaitRender(root);
            var last = scripts.Last();
            Assert.Contains("$o.css('color', \"red\" )", last);
            Assert.DoesNotContain("a&lt;b", last);
        }
    }
}
