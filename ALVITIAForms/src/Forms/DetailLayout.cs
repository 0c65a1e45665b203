/*
 * Layout for the main detail page that places each child by its type. The toolbar sits under the
 * status bar padding. At the bottom, stacked upward, are the debug text strip, the debug search
 * panel and the tab panel. The page fills what remains between top and bottom. Heights come from
 * the first child of each type and count as 0 when that child is missing or hidden. Dialogs, the
 * progress overlay and the debug overlay cover larger areas on top of this stack.
 */
using System.Linq;
using ALVITIA.Extensions;
using ALVITIA.Standard;
using ALVITIA.Utils;
using Xamarin.Forms;

namespace ALVITIA.Forms
{
  public sealed class DetailLayout : Layout<View>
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

    public DetailLayout(IWindowContext window_context) : base()
    {
      this._window_context = window_context;
    }

    /// <summary>
    /// While IsLayoutEnabled is false, size changes do not trigger layout.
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
      var toolbar = this.Children.OfType<BaseDetailToolbar>().FirstOrDefault();
      // A missing or hidden toolbar takes no space, so the page starts right below the status bar
      // padding.
      var toolbar_height = (toolbar != null) && toolbar.IsVisible ? AppStyleBase.ToolbarHeight : 0;
      var tab_panel =
        this.Children
        .OfType<TabPanelControl>().FirstOrDefault();
      var tab_height = (tab_panel != null) && tab_panel.IsVisible ? tab_panel.HeightRequest : 0.0;
      var debug_panel =
        this.Children
        .OfType<BaseDebugSearchPanel>().FirstOrDefault();
      // The debug search panel always gets a fixed 220 units when it is visible.
      var debug_panel_height = (debug_panel != null) && debug_panel.IsVisible ? 220 : 0;
      var debug_label =
        this.Children
        .OfType<DebugTextControl>().FirstOrDefault();
      var debug_label_height = (debug_label != null) && debug_label.IsVisible ? DebugTextControl.DefaultHeight : 0;

      foreach (var c in this.Children)
      {
        if (c.IsVisible)
        {
          if (c is BaseDetailToolbar)
          {
            var rect = new Rectangle(0, padding, this.Width, toolbar_height);
            c.Layout(rect);
          }
          else if (c is TabPanelControl)
          {
            // For example, with Height 800, tab height 50, the debug panel visible (220) and the
            // debug text visible (120), the tab panel starts at y 410.
            var rect = new Rectangle(0, this.Height - tab_height - debug_panel_height - debug_label_height, this.Width, tab_height);
            c.Layout(rect);
          }
          else if (c is BaseDebugSearchPanel)
          {
            var rect = new Rectangle(0, this.Height - debug_panel_height - debug_label_height, this.Width, debug_panel_height);
            c.Layout(rect);
          }
          else if (c is DebugTextControl)
          {
            var rect = new Rectangle(0, this.Height - debug_label_height, this.Width, debug_label_height);
            c.Layout(rect);
          }
          else if (c is BasePageControl)
          {
            // Continuing the example with padding 20 and a toolbar height of 44, the page starts
            // at y 64 and is 346 high.
            var rect = new Rectangle(0, padding + toolbar_height, this.Width, this.Height - padding - toolbar_height - tab_height - debug_panel_height - debug_label_height);
            c.Layout(rect);
          }
          else if (c is DialogContainer)
          {
            // Dialog containers fill the area below the status bar padding, reduced by their own
            // margins on each side.
            var rect = new Rectangle(c.Margin.Left, padding + c.Margin.Top, width - c.Margin.HorizontalThickness, height - padding - c.Margin.VerticalThickness);
            c.Layout(rect);
          }
          else if (c is WindowProgressOverlay)
          {
            // The progress overlay starts below the toolbar but extends to the bottom, so it also
            // covers the tab panel and the debug areas.
            var rect = new Rectangle(0, padding + toolbar_height, this.Width, this.Height - padding - toolbar_height);
            c.Layout(rect);
          }
          else if (c is DebugOverlayControl)
          {
            // The debug overlay covers everything below the status bar padding, including the
            // toolbar.
            var rect = new Rectangle(0, padding, width, height - padding);
            c.Layout(rect);
          }
        }
      }
    }

    protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
    {
      // The fixed size ignores both constraints, so the parent page determines the real size.
      return new SizeRequest(new Size(100, 100));
    }
  }
}
