/*
 * Renders a single-line text edit control as HtmlInput. Element changes push the text, the
 * autofill hint and the input type to the HTML. Messages from the page flow back the other way:
 * "value" writes the text property through SetValueFromRenderer, and "focusout" raises Completed.
 */
using ALVITIA.Forms;
using ALVITIA.Forms.Properties;
using ALVITIA.Web;
using ALVITIA.Web.Html;
using System.ComponentModel;

namespace ALVITIA.Web {
  public class WebTextEditControlRenderer : WebVisualElementRenderer< TextEditControl, HtmlInput > {

    public WebTextEditControlRenderer( Wrapper wrapper, TextEditControl e ) : base( wrapper, e ) {
    }

    protected override HtmlInput _createHtml() => new HtmlInput( _wrapper );

    protected override void _elementPropertyChanged( PropertyChangedEventArgs e ) {
      base._elementPropertyChanged( e );

      _html.Text = _element.GetText();
      _html.AutoFillHint = _element.AutoFillHint;

      // A password field sets the type attribute to "password"; any other field sets it to null.
      if( _element.IsPassword ) {
        _html.Attr["type"] = "password";
      }
      else {
        _html.Attr["type"] = null;
      }
    }

    protected override void _receiveValueFromRenderer( string key, string value, out bool handled ) {
      base._receiveValueFromRenderer( key, value, out handled );
      // Only these two keys mark the message as handled here; for any other key, the base
      // handler's result stands.
      if( key == "value" ) {
        ( (Xamarin.Forms.IElementController)Element ).SetValueFromRenderer( TextBoxBaseControl.TextProperty, value );
        handled = true;
      }
      if( key == "focusout" ) {
        ( (Xamarin.Forms.IEntryController)Element ).SendCompleted();
        handled = true;
      }
    }
  }
}
