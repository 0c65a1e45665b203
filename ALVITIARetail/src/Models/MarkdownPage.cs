using System.IO;
using ALVITIA.Forms;
using Xamarin.Forms;

namespace ALVITIA.Models
{
    /// <summary>
    /// Shows a Markdown (or plain text) file, turned into HTML, in a web view.
    /// </summary>
    public sealed class MarkdownPage : BasePageControl
    {
        public MarkdownPage(IWindowContext window_context, string title, string file_path) : base(window_context, title)
        {
            this.IsDeserializable = false;
            var html = Markdig.Markdown.ToHtml(File.ReadAllText(file_path));
            Content = new WebView { Source = new HtmlWebViewSource { Html = html } };
        }
    }
}
