using ALVITIA.Forms;
using ALVITIA.Skia;
using Xamarin.Forms;

namespace ALVITIA.Skia
{
  /// <summary>
  /// A renderer whose element is the model itself. The same object is passed to the base class as
  /// both model and element.
  /// </summary>
  public class SkiaModelRenderer<TElement> : SkiaBaseRenderer where TElement : IElementModel
  {
    public TElement Element
    {
      get { return (TElement)_element; }
    }

    #region Constructors

    /// <summary>
    /// Initializes a new instance of the
    /// <see cref="T:ALVITIA.Skia.SkiaModelRenderer"/> class.
    /// </summary>
    /// <param name="model">Model.</param>
    public SkiaModelRenderer(SkiaPlatform platform, TElement model)
      : base(platform, model, model)
    {
    }

    #endregion
  }
}
