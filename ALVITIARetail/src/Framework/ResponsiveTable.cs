/*
 * Lays out ResponsiveCell children in rows where each cell spans a share of 100 width units,
 * wrapping when a span no longer fits. _calculateLayout turns the cell order into a cached list of
 * rectangles plus a total height. LayoutChildren applies those rectangles in the same order, and
 * OnMeasure reports the cached size. The cache is recomputed when the width changes, no height is
 * cached yet, or the invalid flag is set by InvalidateMeasure or the grid interface.
 */
namespace ALVITIA.Framework
{
  using ALVITIA.Forms;
  using ALVITIA.Standard;
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using Xamarin.Forms;

  /// <summary>
  /// XAML content goes through AutoDetect, so each child registers this table as its parent.
  /// </summary>
  [ContentProperty(nameof(AutoDetect))]
  public class ResponsiveTable : Layout<View>, IGridTableInternal, ISimplifiedMeasureControl
  {
    protected readonly IWindowContext _window_context;

    public static double ROW_HEIGHT_DEFAULT => AppStyleBase.BaseElementHeight;
    public static double ROW_HEIGHT_COMPACT => 26;

    public double DefaultRowHeight { get; set; } = ROW_HEIGHT_DEFAULT;
    public double CompactRowHeight { get; set; } = ROW_HEIGHT_COMPACT;
    /// <summary>
    /// Phones get 5 units of spacing, other devices 10.
    /// </summary>
    public double Spacing { get; set; } = Device.Idiom == TargetIdiom.Phone ? 5 : 10;

    protected Wrapper _wrapper => _window_context.Wrapper;

    protected Wrapper Wrapper => _window_context.Wrapper;

    public ResponsiveTable(IWindowContext window_context)
    {
      _window_context = window_context;
    }

    public void SetContentFromXaml(params IResponsiveTableChild[] children)
    {
      foreach (var child in children)
      {
        AutoDetect = child;
      }
    }

    public void SetSpacingFromXaml(double value)
    {
      Spacing = value;
    }

    public void SetDefaultRowHeightFromXaml(double value)
    {
      DefaultRowHeight = value;
    }

    public void SetCompactRowHeightFromXaml(double value)
    {
      CompactRowHeight = value;
    }

    public IResponsiveTableChild AutoDetect
    {
      set
      {
        // The child attaches itself through RegisterAsParent. Add and SetContentFromXaml both go
        // through here.
        value.RegisterAsParent(this);
      }
    }

    public void Add(ResponsiveCell child)
    {
      AutoDetect = child;
    }

    public void InsertBefore(ResponsiveCell child, ResponsiveCell otherCell)
    {
      // A null or missing reference cell makes the new cell go at the end.
      var idx = otherCell != null ? Children.IndexOf(otherCell) : -1;

      if (idx >= 0)
      {
        Children.Insert(idx, child);
      }
      else
      {
        Children.Add(child);
      }
    }

    public void InsertAfter(ResponsiveCell child, ResponsiveCell otherCell)
    {
      var idx = otherCell != null ? Children.IndexOf(otherCell) : -1;

      if (idx >= 0)
      {
        Children.Insert(idx + 1, child);
      }
      else
      {
        Children.Add(child);
      }
    }
    public virtual void Clear()
    {
      // Removes children from the end so the indices still to be removed stay valid.
      for (var ii = Children.Count - 1; ii >= 0; --ii)
      {
        Children.RemoveAt(ii);
      }
    }

    protected double _getWidthRequested()
    {
      return cache_width_requested;
    }

    #region Layout calculations

    /// <summary>
    /// Adds one rectangle per ResponsiveCell in child order, Zero for hidden or zero-span cells, so
    /// indices match LayoutChildren. itemsInRow counts the units left in the current row.
    /// cellHeight sums widths placed so far and gives the next X. rowHeight is the Y of the current
    /// row. lastCompactHeight is the tallest cell in it.
    /// </summary>
    private void _calculateLayout(double totalWidth)
    {
      cache_layout.Clear();

      var itemsInRow = 100;
      var rowHeight = 0.0;
      var cellHeight = 0.0;
      var lastCompactHeight = 1.0;

      foreach (var child in Children.OfType<ResponsiveCell>())
      {
        if (child.IsVisible && child.Content?.IsVisible != false)
        {
          if (child.GetSpan() > 0)
          {
            var span = child.GetSpan();
            var spacing = Spacing;

            if (child.Content != null && child.Content is ResponsiveTable)
            {
              (child.Content as ResponsiveTable)._calculateLayout(totalWidth);
            }

            #region Calculating rowStart

            double rowStart = 0.0;
            double rowEnd = 0.0;
            double width = 0.0;
            double height = 0.0;

            // Starts a new row when the span no longer fits or the cell forces a break. The row
            // moves down by its tallest cell plus spacing.
            if (span > itemsInRow || child.Clear)
            {
              rowHeight += lastCompactHeight + spacing;

              lastCompactHeight = 1;
              cellHeight = 0;
              itemsInRow = 100;
            }

            // spacing muss zur aktuellen zelle gehören, weil height ja die nach 
            // der jeweiligen zelle anzuwendende offset für die nächste darstellt.
            rowStart = cellHeight > 0 ? (cellHeight + spacing) : 0;
            rowEnd = (rowHeight);

            // Every cell but the last in a row gives up one spacing. With width 1000, spacing 10
            // and two 50 spans, the first is 490 wide at 0 and the second 500 wide at 500.
            width = (totalWidth * span / 100.0) - (span < itemsInRow ? spacing : 0);
            // Only a compact cell that fills the rest of its row uses the compact height.
            var hh = child.IsCompactVertical && span == itemsInRow ? CompactRowHeight : DefaultRowHeight;

            var h = child.GetSimplifiedMeasureHeight(width, hh, true);

            // A measured height below 1 falls back to the row height.
            height = h >= 1 ? h : hh;

            itemsInRow -= span;
            cellHeight += width;
            lastCompactHeight = Math.Max(lastCompactHeight, height);

            var layout = new Rectangle(rowStart, rowEnd, width, height);
            cache_layout.Add(layout);
            #endregion
          }
          else
          {
            cache_layout.Add(Rectangle.Zero);
          }
        }
        else
        {
          cache_layout.Add(Rectangle.Zero);
        }
      };

      // Adds the last row's tallest cell and the bottom padding.
      cache_height = rowHeight + lastCompactHeight + Padding.Bottom;
    }

    protected override void LayoutChildren(double x, double y, double width, double height)
    {
      // Recomputes when the width differs, the invalid flag is set or no height is cached.
      if (Math.Abs(width - cache_width_requested) > double.Epsilon || _isLayoutInvalid || cache_height <= 0)
      {
        _calculateLayout(width);
        cache_width_requested = width;
      }

      var index = 0;
      Rectangle fn = new Rectangle(-1000, -1000, 100, 100);

      foreach (var child in Children.OfType<ResponsiveCell>())
      {
        if (child.IsVisible)
        {
          var layout = index < (cache_layout.Count) ? cache_layout[index] : Rectangle.Zero;

          if (layout.IsEmpty)
          {
            // Cells with no layout are moved off-screen instead of collapsed.
            child.Layout(fn);
          }
          else
          {
            var cx = x + layout.X;
            var cy = y + layout.Y;
            var cw = layout.Width;
            var ch = layout.Height;
            Rectangle bounds = new Rectangle(cx, cy, cw, ch);
            Xamarin.Forms.Layout.LayoutChildIntoBoundingRegion(child, bounds);
          }
        }
        // Advances for hidden cells too, keeping in step with the cached list.
        index++;
      }
    }
    #endregion

    protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
    {
      // Ignores the constraints and reports the last allocated width, 1000 before any allocation.
      if (cache_height <= 0 || _isLayoutInvalid)
        _calculateLayout(cache_width_requested);

      var result = new Size(cache_width_requested, cache_height);
      Log.Debug("OnMeasure => result: {0}x{1}", result.Width, result.Height);
      return new SizeRequest(result);
    }

    internal bool _isLayoutInvalid = true;
    protected override void InvalidateMeasure()
    {
      _isLayoutInvalid = true;
      base.InvalidateMeasure();
    }

    protected override void OnSizeAllocated(double width, double height)
    {
      // Negative sizes mean not yet allocated and are not cached.
      if (width > -1 && height > -1)
      {
        cache_width_requested = width;
      }

      base.OnSizeAllocated(width, height);
    }

    private readonly List<Rectangle> cache_layout = new List<Rectangle>();
    private double cache_height;
    private double cache_width_requested = 1000;

    void IGridTableInternal.GridTableInternal_Invalidate()
    {
      _isLayoutInvalid = true;
      InvalidateMeasure();
    }

    void IGridTableInternal.GridTableInternal_RecalculateLayout()
    {
      _calculateLayout(cache_width_requested);
    }

    /// <summary>
    /// Falls back to 500 by 100 when nothing has been computed yet.
    /// </summary>
    double ISimplifiedMeasureControl.SimplifiedMeasureWidth => cache_width_requested > 0 ? cache_width_requested : 500;
    double ISimplifiedMeasureControl.SimplifiedMeasureHeight => cache_height > 0 ? cache_height : 100;
  }
}
