/*
 * iOS-style toolbar whose only content is a bold, centered, tail-truncated title label. The title
 * comes from the new page's translated Title on page changes, or from SendTitleChanged. The label
 * sits in a middle column between two empty side areas, and history and orientation notifications
 * change nothing visible.
 */
using System.Collections.Immutable;
using Xamarin.Forms;
using ALVITIA.Exceptions;

namespace ALVITIA.Forms
{
  /// <summary>
  /// This is the toolbar view for iOS layout,
  /// showing the current page's title inside.
  /// </summary>
  public sealed class Detail2Toolbar_iOS : BaseDetailToolbar
  {
    private readonly TextControl TitleLabel;

    public Detail2Toolbar_iOS(IWindowContext window_context) : base(window_context)
    {
      this.TitleLabel = new TextControl(window_context)
      {
        TextColorNormal = AppStyleBase.ToolbarForegroundColor,
        Text = string.Empty,
        FontSize = AppStyleBase.ToolbarFontSize,
        FontAttributes = FontAttributes.Bold,
        VerticalTextAlignment = TextAlignment.Center,
        HorizontalTextAlignment = TextAlignment.Center,
        HorizontalOptions = LayoutOptions.FillAndExpand,
        VerticalOptions = LayoutOptions.CenterAndExpand,
        HeightRequest = AppStyleBase.ToolbarHeight,
        LineBreakMode = LineBreakMode.TailTruncation,
        AutomationId = "title-label",
        StyleId = "title-label",
      };

      this.BackgroundColor = AppStyleBase.ToolbarBackgroundColor;
      this.VerticalOptions = LayoutOptions.Start;
      this.HeightRequest = AppStyleBase.ToolbarHeight;

      this.Children.Add(this.TitleLabel);
    }

    public override void SendTitleChanged(string title)
    {
      // A null title keeps the previous text, while an empty string clears it.
      if (title != null)
      {
        this.TitleLabel.Text = title.Translate();
        this._updateVisibility();
      }
    }

    public override void SendPageChanged(BasePageControl old_page, BasePageControl new_page)
    {
      // When there is no new page, the title becomes empty.
      this.TitleLabel.Text = new_page?.Title.Translate() ?? string.Empty;
      this._updateVisibility();
    }

    public override void SendDeviceOrientationChanged(DeviceOrientation orientation)
    {
      this._updateVisibility();
    }

    public override void SendHistoryChanged(ImmutableArray<BasePageControl> history)
    {
    }

    private void _updateVisibility()
    {
    }

    protected override void OnSizeAllocated(double width, double height)
    {
      base.OnSizeAllocated(width, height);
    }

    protected override void LayoutChildren(double x, double y, double width, double height)
    {
      var w_complete = width;
      // Each side area is 20% of the width but at least twice the toolbar height. For example,
      // with a toolbar height of 44, a width of 400 gives sides of 88 and a middle of 224, and a
      // width of 1000 gives sides of 200 and a middle of 600.
      var w_side = w_complete * 0.2;
      if (w_side < 2 * AppStyleBase.ToolbarHeight)
      {
        w_side = 2 * AppStyleBase.ToolbarHeight;
      }
      var w_middle = w_complete - 2 * w_side;

      foreach (var child in this.Children)
      {
        // Only the title label is positioned; any other child added later gets no layout here.
        if (child == this.TitleLabel)
        {
          // update the height of title page name:
          var rect = new Rectangle(w_side, 0, w_middle, height);
          child.Layout(rect);
        }
      }
    }

    protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
    {
      // The toolbar always asks for 200 by ToolbarHeight, regardless of the constraints.
      return new SizeRequest(new Size(200, AppStyleBase.ToolbarHeight));
    }
  }
}
