using System.Net;
using ALVITIA.Forms;
using ALVITIA.Models;
using Xamarin.Forms;

namespace ALVITIA.Retail
{
	/// <summary>
	/// One news (CMS) entry in a web view: heading, sub-heading and the Markdown content as HTML.
	/// </summary>
	[DefaultPagePermissions("cms-appuser")]
	public sealed class NewsWebviewPage : PageControl
	{
		public NewsWebviewPage(IWindowContext window_context, CmsModel cms)
			: base(window_context, cms.cms_heading ?? "#cms")
		{
			var html = "<html><body>"
				+ "<h2>" + WebUtility.HtmlEncode(cms.cms_heading ?? string.Empty) + "</h2>"
				+ "<h3>" + WebUtility.HtmlEncode(cms.cms_sub_heading ?? string.Empty) + "</h3>"
				+ Markdig.Markdown.ToHtml(cms.cms_content ?? string.Empty)
				+ "</body></html>";
			Content = new WebView { Source = new HtmlWebViewSource { Html = html } };
		}
	}
}
