/*
 * Renders a multiline text edit control as HtmlTextarea. Element changes push only the text. The
 * page's "value" and "focusout" messages are handled the same way as in the single-line editor,
 * updating the text property and raising Completed.
 */
using ALVITIA.Forms;
using ALVITIA.Forms.Properties;
using ALVITIA.Web;
using ALVITIA.Web.Html;
using System.ComponentModel;

namespace ALVITIA.Web {
  public class WebTextEditMultilineControlRenderer : WebVisualElementRenderer< ALVITIA.Forms.TextEditMultilineControl, HtmlTextarea > {

    public WebTextEditMultilineControlRenderer( Wrapper wrapper, TextEditMultilineControl e ) : base( wrapper, e ) {
    }

    protected override HtmlTextarea _createHtml() => new HtmlTextarea( _wrapper );

    protected override void _elementPropertyChanged( PropertyChangedEventArgs e ) {
      base._elementPropertyChanged( e );

      _html.Text = _element.GetText();
    }

    protected override void _receiveValueFromRenderer( string key, string value, out bool handled ) {
      base._receiveValueFromRenderer( key, value, out handled );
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
