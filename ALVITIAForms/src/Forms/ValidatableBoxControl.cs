/*
 * Draws three stacked layers: a border box filling the bounds, a background box inset by 1 unit,
 * and the content inset by the same amount, so a 1-unit ring of border color shows around the
 * content. Both box colors follow the RenderState value read through ViewProperties. They are
 * recomputed when that property changes on this control and when Content is replaced. The measured
 * size is the content's request plus 2 in each dimension.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using ALVITIA.Forms.Properties;

namespace ALVITIA.Forms
{
  /// <summary>
  /// A box with a border whose colors reflect the validation state of its content
  /// </summary>
  public sealed class ValidatableBoxControl : Layout<View>
  {
    readonly IWindowContext _window_context;
    readonly Wrapper _wrapper;

    readonly BoxView _box_border;
    readonly BoxView _box_background;

    View _content;

    public ValidatableBoxControl(IWindowContext window_context)
    {
      _window_context = window_context;
      _wrapper = window_context.Wrapper;

      CompressedLayout.SetIsHeadless(this, true);

      // The border is added first and the background second, so Content, added later, sits above
      // both.
      _box_border = new BoxView
      {
        Color = HardcodedStyles.ColorBorderNormal,
      };
      Children.Add(_box_border);

      _box_background = new BoxView
      {
        Color = HardcodedStyles.ColorBackgroundNormal,
      };
      Children.Add(_box_background);
    }

    public View Content
    {
      get { return _content; }
      set
      {
        // The old content is removed and unsubscribed before the swap, so it no longer raises
        // events into this control.
        if (_content != null)
        {
          Children.Remove(_content);
          _content.PropertyChanged -= _handleContentPropertyChanged;
        }

        _content = value;

        if (_content != null)
        {
          Children.Add(_content);
          _content.PropertyChanged += _handleContentPropertyChanged;
        }

        InvalidateMeasure();
        _updateColors();
      }
    }

    void _updateColors()
    {
      // A RenderState outside these four cases leaves the current colors as they are.
      switch (ViewProperties.GetRenderState(this))
      {
        case RenderState.Normal:
          _box_border.Color = HardcodedStyles.ColorBorderNormal;
          _box_background.Color = HardcodedStyles.ColorBackgroundNormal;
          break;

        case RenderState.Invalid:
          _box_border.Color = HardcodedStyles.ColorBorderInvalid;
          _box_background.Color = HardcodedStyles.ColorBackgroundInvalid;
          break;

        case RenderState.InvalidRequired:
          _box_border.Color = HardcodedStyles.ColorBorderInvalidRequired;
          _box_background.Color = HardcodedStyles.ColorBackgroundInvalidRequired;
          break;

        case RenderState.Disabled:
          _box_border.Color = HardcodedStyles.ColorBorderDisabled;
          _box_background.Color = HardcodedStyles.ColorBackgroundDisabled;
          break;
      }
    }

    protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
      base.OnPropertyChanged(propertyName);

      // Only RenderState changes recolor the boxes. Other properties pass through to the base
      // class alone.
      if (propertyName == ViewProperties.RenderStateProperty.PropertyName)
      {
        _updateColors();
      }
    }

    void _handleContentPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
    }

    protected override void LayoutChildren(double x, double y, double width, double height)
    {
      _box_border?.Layout(new Rectangle(x, y, width, height));
      _box_background?.Layout(new Rectangle(x + 1, y + 1, width - 2, height - 2));
      // Content shares the background's rectangle, so a 100×40 box places both at x+1, y+1 with a
      // size of 98×38.
      _content?.Layout(new Rectangle(x + 1, y + 1, width - 2, height - 2));
    }

    protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
    {
      var content = Content;
      Size size;
      if (content == null)
      {
        // With no content, the request is 10×10 plus the border, giving 12×12.
        size = new Size(10, 10);
      }
      else
      {
        // A content request of 80×30 becomes 82×32 after the 2-unit border is added.
        size = content.Measure(widthConstraint, heightConstraint).Request;
      }

      return new SizeRequest(size + new Size(2, 2));
    }

    protected override bool ShouldInvalidateOnChildAdded(View child)
    {
      // Any child added or removed invalidates the layout, so replacing Content triggers a new
      // measure and layout.
      return true;
    }

    protected override bool ShouldInvalidateOnChildRemoved(View child)
    {
      return true;
    }
  }
}
