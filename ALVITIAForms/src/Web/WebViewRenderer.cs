/*
 * Renders any View as a plain HtmlDiv; WebRegistrar uses it as the fallback for views that have no
 * factory of their own.
 */
using ALVITIA.Forms;
using ALVITIA.Web;
using ALVITIA.Web.Html;
using Xamarin.Forms;

namespace ALVITIA.Web {

  public class WebViewRenderer : WebVisualElementRenderer< Xamarin.Forms.View, HtmlDiv > {

    public WebViewRenderer( Wrapper wrapper, Xamarin.Forms.View e ) : base( wrapper, e ) {
    }

    protected override HtmlDiv _createHtml() => new HtmlDiv( _wrapper );

  }
}
