/*
 * Floating overlay layer, with at most one instance per window id, obtained through Get because
 * the constructor is private. Callers add or remove views, and after each change the overlay is
 * shown only while it has at least one child. Every child gets the same full-height rectangle
 * inset horizontally, so children stack on top of each other.
 */
using System;
using System.Collections.Immutable;
using System.Linq;
using ALVITIA.Assets;
using ALVITIA.Exceptions;
using ALVITIA.Extensions;
using ALVITIA.Resources;
using ALVITIA.Standard;
using Xamarin.Forms;

namespace ALVITIA.Forms
{
  /// <summary>
  /// This control shows a floating debug overlay.
  /// There can be only one instance per window. 
  /// Only if the control has children it is visible at all.
  /// </summary>
  public sealed class DebugOverlayControl : Layout<View>
  {
    private readonly IWindowContext _window_context;
    private readonly Wrapper _wrapper;

    private DebugOverlayControl(IWindowContext window_context)
    {
      _window_context = window_context;
      _wrapper = window_context.Wrapper;

      // Input passes through the overlay itself, but because the transparency does not cascade,
      // the added children still receive touches and clicks.
      this.InputTransparent = true;
      this.CascadeInputTransparent = false;
      this._updateVisibility();
    }

    public void AddChild(View value)
    {
      // Adding the same view twice is a no-op apart from refreshing visibility.
      if (!this.Children.Contains(value))
      {
        this.Children.Add(value);
      }
      this._updateVisibility();
    }

    public void RemoveChild(View value)
    {
      if (this.Children.Contains(value))
      {
        this.Children.Remove(value);
      }
      this._updateVisibility();
    }

    private void _updateVisibility()
    {
      this.IsVisible = this.Children.Count > 0;
    }

    // ----------------------------------------------------------------------------
    private static ImmutableDictionary<long, DebugOverlayControl> _instances = ImmutableDictionary<long, DebugOverlayControl>.Empty;
    /// <summary>
    /// The instance cache is a static immutable dictionary keyed by window id. Adding an entry
    /// swaps in a new dictionary, so later calls for the same window return the same control.
    /// </summary>
    public static DebugOverlayControl Get(IWindowContext window_context)
    {
      var id = window_context.GetId();
      if (_instances.TryGetValue(id, out var viewer))
      {
        return viewer;
      }
      viewer = new DebugOverlayControl(window_context);
      _instances = _instances.SetItem(id, viewer);
      return viewer;
    }

    // ----------------------------------------------------------------------------
    protected override void LayoutChildren(double x, double y, double width, double height)
    {
      foreach (var child in this.Children)
      {
        // For example, with x 0 and width 400, each child is laid out at x 10 with width 380 and
        // the full height.
        child.Layout(new Rectangle(x + 10, y, width - 20, height));
      }
    }
  }
}
