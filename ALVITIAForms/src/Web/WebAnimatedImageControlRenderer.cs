/*
 * Renders an AnimatedImageControl as an HTML img element. On every element property change it
 * points src at a relative asset URL that carries the encrypted path of an image file found on
 * disk, and maps the element's Aspect to CSS object-fit.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Web;
using ALVITIA.Forms;
using ALVITIA.Web.Controls;
using ALVITIA.Web.Html;
using ALVITIA.Web.Services;
using Xamarin.Forms;

namespace ALVITIA.Web
{
	public class WebAnimatedImageControlRenderer: WebVisualElementRenderer<AnimatedImageControl, HtmlImg>
	{
		public WebAnimatedImageControlRenderer(Wrapper wrapper, AnimatedImageControl e) : base(wrapper, e)
		{
		}

		protected override HtmlImg _createHtml()
		{
			return new HtmlImg(_wrapper);
		}

		protected override void _elementPropertyChanged(PropertyChangedEventArgs e)
		{
			base._elementPropertyChanged(e);

			string file = null;
				
			var source = _element.Resource; 
			if (source != null && file == null)
			{
				if (source.ToImageSource(_wrapper) is FileImageSource fs)
				{
					if (File.Exists(fs.File))
						file = fs.File;
				}
			}

			if (file != null)
			{
				// The path is encrypted with the JavaScript service's passphrase, then Base64- and
				// URL-encoded, so the URL carries an alias rather than the raw path.
				var encrypted = Convert.ToBase64String(Encoding.ASCII.GetBytes(EncryptionExtensions.Encrypt(file, _wrapper.Get<IJavascriptService>().EncryptionPassphrase)));
				_html.Attr["src"] = "../asset/get-file?file_alias=" + HttpUtility.UrlEncode(encrypted);
			}
				
			// AspectFill gives cover, AspectFit contain, Fill fill, anything else none.
			_html.Css["object-fit"] = _element.Aspect == Aspect.AspectFill ? "cover" : (_element.Aspect == Aspect.AspectFit ? "contain" : (_element.Aspect == Aspect.Fill ? "fill" : "none"));
		}
	}
}
