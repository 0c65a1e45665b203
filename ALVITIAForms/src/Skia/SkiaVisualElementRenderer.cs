using ALVITIA.Forms;
using Xamarin.Forms;

namespace ALVITIA.Skia
{
  /// <summary>
  /// A renderer for a Forms VisualElement. The element is turned into an element model for the base
  /// class and kept as the element.
  /// </summary>
  public class SkiaVisualElementRenderer<TElement> : SkiaBaseRenderer where TElement : VisualElement
  {
    public TElement Element
    {
      get { return (TElement)_element; }
    }

    #region Constructors

    /// <summary>
    /// Initializes a new instance of the
    /// <see cref="T:ALVITIA.Skia.SkiaVisualElementRenderer"/> class.
    /// </summary>
    /// <param name="element">Element.</param>
    public SkiaVisualElementRenderer(SkiaPlatform platform, TElement element)
      : base(platform, ElementModel.ToElementModel(element), element)
    {
    }

    #endregion
  }
}
