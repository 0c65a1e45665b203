using System.Net;
using ALVITIA.Forms;
using Xamarin.Forms;

namespace ALVITIA.Models
{
    /// <summary>
    /// Plays a video file in a web view's video element.
    /// </summary>
    public sealed class VideoPage : BasePageControl
    {
        public VideoPage(IWindowContext window_context, string title, string file_path) : base(window_context, title)
        {
            this.IsDeserializable = false;
            var source = WebUtility.HtmlEncode(new System.Uri(file_path).AbsoluteUri);
            var html = $"<html><body style=\"margin:0;background:#000\"><video src=\"{source}\" controls autoplay style=\"width:100%;height:100%\"></video></body></html>";
            Content = new WebView { Source = new HtmlWebViewSource { Html = html } };
        }
    }
}
