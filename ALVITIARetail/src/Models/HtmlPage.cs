using System.IO;
using ALVITIA.Forms;
using Xamarin.Forms;

namespace ALVITIA.Models
{
    /// <summary>
    /// Shows an HTML file in a web view.
    /// </summary>
    public sealed class HtmlPage : BasePageControl
    {
        public HtmlPage(IWindowContext window_context, string title, string file_path) : base(window_context, title)
        {
            this.IsDeserializable = false;
            Content = new WebView { Source = new HtmlWebViewSource { Html = File.ReadAllText(file_path), BaseUrl = new System.Uri(Path.GetDirectoryName(Path.GetFullPath(file_path)) + Path.DirectorySeparatorChar).AbsoluteUri } };
        }
    }
}
