/*
 * Layout that arranges detail children by type. The toolbar goes below the status bar padding, the
 * first visible tab panel at the bottom, pages in the space between them, and dialogs over the
 * whole area. Setting IsLayoutEnabled to false suppresses size-driven layout passes. Measuring
 * always reports a fixed 100 by 100.
 */
using System.Linq;
using ALVITIA.Extensions;
using ALVITIA.Standard;
using ALVITIA.Utils;
using Xamarin.Forms;

namespace ALVITIA.Forms
{
  public class Detail2Layout : Layout<View>
  {
    private readonly IWindowContext _window_context;

    public bool IsLayoutEnabled { get; set; } = true;

    private Wrapper _wrapper
    {
      get
      {
        return this._window_context.Wrapper;
      }
    }

    public Detail2Layout(IWindowContext window_context) : base()
    {
      this._window_context = window_context;
    }

    /// <summary>
    /// While IsLayoutEnabled is false, the base size allocation is skipped, so size changes do not
    /// trigger a layout pass.
    /// </summary>
    protected override void OnSizeAllocated(double width, double height)
    {
      if (this.IsLayoutEnabled)
      {
        base.OnSizeAllocated(width, height);
      }
    }

    protected override void LayoutChildren(double x, double y, double width, double height)
    {
      var padding = AppStyleBase.StatusBarLayoutPadding(this._wrapper);
      var toolbar_height = AppStyleBase.ToolbarHeight;
      var tab_panel =
        this.Children
        .OfType<TabPanelControl>()
        .FirstOrDefault(c => c.IsVisible);
      // The height comes from HeightRequest of the first visible tab panel, or 0 when none is
      // visible, so pages then extend to the bottom.
      var tab_height = tab_panel != null && tab_panel.IsVisible ? tab_panel.HeightRequest : 0.0;

      foreach (var c in this.Children)
      {
        // Hidden children, and children of any type not handled below, are not laid out here.
        if (c.IsVisible)
        {
          if (c is BaseDetailToolbar)
          {
            var rect = new Rectangle(0, padding, this.Width, toolbar_height);
            c.Layout(rect);
          }
          else if (c is TabPanelControl)
          {
            var rect = new Rectangle(0, this.Height - tab_height, this.Width, tab_height);
            c.Layout(rect);
          }
          else if (c is BasePageControl)
          {
            // For example, with Height 800, padding 20, a toolbar height of 44 and a tab height of
            // 50, the page gets y 64 and height 686.
            var rect = new Rectangle(0, padding + toolbar_height, this.Width, this.Height - padding - toolbar_height - tab_height);
            c.Layout(rect);
          }
          else if (c is DialogContainer)
          {
            var rect = new Rectangle(0, 0, width, height);
            c.Layout(rect);
          }
        }
      }
    }

    /// <summary>
    /// The fixed size ignores both constraints, so this layout relies on its parent to give it its
    /// real size.
    /// </summary>
    protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
    {
      return new SizeRequest(new Size(100, 100));
    }
  }
}
