/*
 * Renders a text control as HtmlText. On each element property change, the text is converted to
 * HTML according to its markup language and is pushed only when it differs from the last text
 * converted. Measuring lets HtmlRenderer lay out that HTML within the given constraints, and null
 * or empty text measures 0 by 0.
 */
using FFImageLoading.Forms;
using ALVITIA.Forms;
using ALVITIA.Forms.Properties;
using ALVITIA.Web;
using ALVITIA.Web.Html;
using System;
using System.ComponentModel;
using Markdig;
using Xamarin.Forms;

namespace ALVITIA.Web {

  public class WebTextAbstractControlRenderer : WebVisualElementRenderer< ALVITIA.Forms.TextAbstractControl, HtmlText > {

    /// <summary>
    /// This starts as null, so on the first change even empty text, coalesced to "", counts as new
    /// and sets the HTML text.
    /// </summary>
    private string _text_previous;

    public WebTextAbstractControlRenderer( Wrapper wrapper, ALVITIA.Forms.TextAbstractControl e ) : base( wrapper, e ) {
    }

    protected override HtmlText _createHtml() =>
      new HtmlText( _wrapper );

    protected override void _elementPropertyChanged( PropertyChangedEventArgs e ) {
      base._elementPropertyChanged( e );

      var text = _element.GetText() ?? string.Empty;
      if( text != _text_previous ) {
        _text_previous = text;
        string textHtml;
        switch( Element.MarkupLanguage ) {
          case MarkupLanguage.Html:
            textHtml = text;
            break;
          case MarkupLanguage.Markdown:
            // Newlines are turned into CRLF before conversion, and every instance shares one
            // lazily built Markdig pipeline.
            textHtml = Markdig.Markdown.ToHtml( text.Replace( "\n", "\r\n" ), _markdownPipeline.Value );
            break;
          case MarkupLanguage.PlainText:
          default:
            // Encoding first makes markup characters show literally, then each newline becomes a
            // break: "a<b\nc" gives "a&lt;b<br>c".
            textHtml = System.Net.WebUtility.HtmlEncode( text ).Replace( "\n", "<br>" );
            break;
        }
        _html.Text = textHtml;
      }
    }

    protected override Xamarin.Forms.Size _getDesiredSize( int width, int height, bool is_width_specified, bool is_height_specified ) {
      var text = _element.GetText();

      if( !string.IsNullOrEmpty( text ) ) {
        UpdateElementProperties( false );

        if( _element?.GetType().Name.Contains( "SyncProgressSpinner" ) == true ) {
          Log.Debug( Environment.StackTrace );
        }

        Log.Debug( $"measure: wr {_element.WidthRequest} hr {_element.HeightRequest} fs {_element.FontSize} ff {_element.FontFamily} b {_element.Bounds} text {_element.GetText()}" );

        // The snapshot holds the whole text as the element shows it (converted to HTML above),
        // so that is what is measured, also for NoWrap.
        var options = new HtmlMeasureOptions( _html );

        // The measurement is given a three-second timeout.
        var ret = HtmlRenderer.MeasureElement(
          _wrapper,
          options,
          TimeSpan.FromSeconds( 3 ),
          width: width,
          height: height,
          is_width_specified: is_width_specified,
          is_height_specified: is_height_specified
        );

        Log.Debug( $"measure: ret => {ret}" );

        return ret;
      }
      else {
        return new Xamarin.Forms.Size( 0, 0 );
      }
    }

    /// <summary>
    /// Built on the first Markdown conversion with the advanced extensions enabled, then shared by
    /// all instances.
    /// </summary>
    private static Lazy< MarkdownPipeline > _markdownPipeline = new Lazy< MarkdownPipeline >( () => new MarkdownPipelineBuilder().UseAdvancedExtensions().Build() );
  }

}
