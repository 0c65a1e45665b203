/*
 * Typed base for web renderers. It casts the base renderer's element and HTML to TElement and
 * THtml, and routes the base's HTML creation to _createHtml so each subclass builds its own HTML
 * type. The casts succeed only if the base holds values of those types.
 */
using ALVITIA.Forms;
using ALVITIA.Web;
using ALVITIA.Web.Html;
using Xamarin.Forms;

namespace ALVITIA.Web {
  public abstract class WebVisualElementRenderer< TElement, THtml > : WebBaseRenderer
    where TElement : VisualElement
    where THtml : HtmlElement
  {

    public new TElement Element => (TElement)base.Element;

    /// <summary>
    /// Returns the same object as Element.
    /// </summary>
    public new TElement _element { get {
      return Element;
    } }

    public new THtml _html { get {
      return (THtml)base._html;
    } }

    protected abstract THtml _createHtml();

    public WebVisualElementRenderer( Wrapper wrapper, TElement element ) : base( wrapper, element ) {
    }

    protected override HtmlElement __internal_createHtml() => _createHtml();

  }
}
