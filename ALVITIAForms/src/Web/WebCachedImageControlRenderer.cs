/*
 * Renders a CachedImageControl as an HTML img. Each property pass looks for a local image file,
 * first from Resource and then from ErrorPlaceholderResource. The first path that exists is
 * encrypted with the JavaScript service's passphrase, Base64-encoded and URL-encoded into the src
 * of an asset request, and the control's Aspect is mapped to CSS object-fit.
 */
using ALVITIA.Forms;
using ALVITIA.Forms.Properties;
using ALVITIA.Web.Html;
using ALVITIA.Web.Messaging;
using ALVITIA.Web.Services;
using System;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Web;
using Xamarin.Forms;

namespace ALVITIA.Web
{
    public class WebCachedImageControlRenderer : WebVisualElementRenderer<CachedImageControl, HtmlImg>
    {
        public WebCachedImageControlRenderer(Wrapper wrapper, CachedImageControl e) : base(wrapper, e)
        {
        }

        protected override HtmlImg _createHtml()
        {
            return new HtmlImg(_wrapper);
        }

        protected override void _elementPropertyChanged(PropertyChangedEventArgs e)
        {
            base._elementPropertyChanged(e);

            // Null means no existing file has been found yet.
            string absolute_path = null;

            if (_element.Resource is ImageResource ir && absolute_path == null)
            {
                if (ir.ToImageSource(_wrapper) is FileImageSource ir_fis && File.Exists(ir_fis.File))
                {
                    // file found by the actual resource
                    absolute_path = ir_fis.File;
                }
            }
            // The placeholder is checked only when the main resource gave no existing file.
            if (_element.ErrorPlaceholderResource is ImageResource eir && absolute_path == null)
            {
                if (eir.ToImageSource(_wrapper) is FileImageSource eir_fis && File.Exists(eir_fis.File))
                {
                    // file found by the error placeholder resource
                    absolute_path = eir_fis.File;
                }
            }

            // If neither resource names an existing file, src keeps whatever value it had before.
            if (absolute_path != null)
            {
                // file is found
                var path_alias = Convert.ToBase64String(Encoding.ASCII.GetBytes(absolute_path.Encrypt(_wrapper.Get<IJavascriptService>().EncryptionPassphrase)));
                _html.Attr["src"] = "../asset/get-file?file_alias=" + System.Web.HttpUtility.UrlEncode(path_alias);
            }

            // AspectFill maps to cover, AspectFit to contain and Fill to fill; any other value
            // gives none.
            _html.Css["object-fit"] = _element.Aspect switch
            {
                Aspect.AspectFill => "cover",
                Aspect.AspectFit => "contain",
                Aspect.Fill => "fill",
                _ => "none",
            };

        }
    }
}
