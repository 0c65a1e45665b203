using System.IO;
using ALVITIA.Forms;
using ALVITIA.Web;
using ALVITIA.Web.Html;
using ALVITIA.Web.Services;
using Xamarin.Forms;

namespace ALVITIA.Examples
{
    /// <summary>
    /// The web host's part: starts ALVITIA.Web, gives it the browser and the renderer factories of
    /// the page's controls, renders the page under the browser's container and hands browser
    /// events to the renderers. Forms work runs on the web main thread.
    /// </summary>
    public sealed class WebFormsHost
    {
        public Wrapper Wrapper { get; }
        public ContentPage Page { get; private set; }
        public TextControl Title { get; private set; }
        public TextControl Notes { get; private set; }
        public CheckBoxControl Confirmed { get; private set; }
        public HtmlRoot Root { get; }

        public WebFormsHost(TextWriter browser_output)
        {
            WebForms.Init();
            Wrapper = new Wrapper();
            Wrapper.Services.Add<ConsoleBrowser, IJavascriptService>(factory: () => new ConsoleBrowser(browser_output));
            Wrapper.Services.Add<WebRendererFactory<WebPageRenderer, Page>, IWebRendererFactory<Page>>();
            Wrapper.Services.Add<WebRendererFactory<WebViewRenderer, Layout>, IWebRendererFactory<Layout>>();
            Wrapper.Services.Add<WebRendererFactory<WebTextAbstractControlRenderer, TextAbstractControl>, IWebRendererFactory<TextAbstractControl>>();
            Wrapper.Services.Add<WebRendererFactory<WebCheckBoxControlRenderer, CheckBoxControl>, IWebRendererFactory<CheckBoxControl>>();
            Wrapper.Services.Add<WebRendererFactory<WebBoxViewRenderer, BoxView>, IWebRendererFactory<BoxView>>();
            Root = new HtmlRoot(Wrapper);
            WebMainThread.WaitForInvokeOnMainThread(_createPage);
        }

        private void _createPage()
        {
            // No app window holds the page, so the controls have no window context (and the app's
            // expression hooks, which a change would run, are not looked for).
            IWindowContext window = null;
            Title = new TextControl(window) { Text = "Baker <and> Sons" };
            Notes = new TextControl(window) { Text = "Delivery **confirmed**?", MarkupLanguage = MarkupLanguage.Markdown };
            Confirmed = new CheckBoxControl(window);
            var layout = new AbsoluteLayout();
            layout.Children.Add(Title, new Rectangle(10, 10, 300, 30));
            layout.Children.Add(Notes, new Rectangle(10, 50, 300, 30));
            layout.Children.Add(Confirmed, new Rectangle(320, 50, 20, 20));
            layout.Children.Add(new BoxView { Color = Color.SteelBlue }, new Rectangle(10, 90, 330, 4));
            Page = new ContentPage { Content = layout };

            // The renderers make each view "shown on the platform", which the layout waits for;
            // the page then fills the screen WebForms reports.
            Root.Add(WebRegistrar.GetOrCreateRenderer(Wrapper, Page).Html);
            Page.Layout(new Rectangle(Point.Zero, Device.Info.ScaledScreenSize));
        }

        /// <summary>
        /// Sends the whole page into the browser's element of that id, replacing its content.
        /// </summary>
        public void Render(string container_html_id)
        {
            Root.RootParentHtmlId = container_html_id;
            HtmlRenderer.WaitRender(Root);
        }

        /// <summary>
        /// A click as the browser reports it (press and release on the element's HTML id), then the
        /// page's changes since the last script.
        /// </summary>
        public void Click(VisualElement element)
        {
            var html_id = WebRegistrar.GetRenderer(element).Html.HtmlId;
            WebMainThread.WaitForInvokeOnMainThread(() =>
            {
                HtmlElementReferences.ReceiveValueFromRenderer(html_id, "mousedown", "{\"x\": \"5\", \"y\": \"5\"}");
                HtmlElementReferences.ReceiveValueFromRenderer(html_id, "mouseup", "{\"x\": \"5\", \"y\": \"5\"}");
            });
            HtmlRenderer.WaitRender(WebRegistrar.GetRenderer(Page).Html);
        }
    }
}
