using ALVITIA.Forms;
using Xamarin.Forms;

namespace ALVITIA.Retail
{
    /// <summary>
    /// A page that shows one web address in a web view; setting Url loads it.
    /// </summary>
    public class WebViewPage : PageControl
    {
        private readonly WebView _webview;

        public WebViewPage(IWindowContext window_context, string title) : base(window_context, title)
        {
            _webview = new WebView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
            };
            Content = _webview;
        }

        public string Url
        {
            get => (_webview.Source as UrlWebViewSource)?.Url;
            set => _webview.Source = string.IsNullOrEmpty(value) ? null : new UrlWebViewSource { Url = value };
        }
    }
}
