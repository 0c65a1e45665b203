/*
 * Mirrors one element model as a node in a tree of renderers that draws itself and its children
 * onto a Skia canvas and routes pointer, focus and keyboard input. The constructor registers the
 * renderer with SkiaRegistrar and subscribes to the model's child and property events, so child
 * renderers are created, linked and unlinked as the model tree changes. SendDraw recurses from
 * parent to children, storing each node's bounds and gathering deferred draw callbacks upward. Hit
 * tests and mouse events rely on those stored bounds, so a node must be drawn before it can be hit
 * or get correct local coordinates. Public Send* methods update shared state, request a redraw,
 * then call protected virtual _handle* hooks that subclasses override.
 */
using ALVITIA.Forms;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using System.Diagnostics;

namespace ALVITIA.Skia
{
  public partial class SkiaBaseRenderer
  {
    /// <summary>
    /// Shared by every renderer; each constructor takes the current value and increments it, so ids
    /// run 1, 2, 3… in creation order and only serve to tell instances apart in ToString.
    /// </summary>
    private static long _renderer_id_counter = 1;
    protected readonly long _renderer_id;

    /// <summary>
    /// The platform.
    /// </summary>
    protected readonly SkiaPlatform _platform;

    /// <summary>
    /// The wrapper.
    /// </summary>
    protected readonly Wrapper _wrapper;

    /// <summary>
    /// The model.
    /// </summary>
    protected readonly IElementModel _model;

    /// <summary>
    /// The element (could be a VisualElement or a IElementModel).
    /// </summary>
    protected readonly object _element;

    /// <summary>
    /// The children.
    /// </summary>
    protected readonly List<SkiaBaseRenderer> _child_renderers = new List<SkiaBaseRenderer>();

    /// <summary>
    /// The parent renderer.
    /// </summary>
    protected SkiaBaseRenderer _parent_renderer;

    /// <summary>
    /// The bounds last time the control was drawn.
    /// </summary>
    protected DrawRect _bounds_previous_draw;

    /// <summary>
    /// Set if the control is rendered in the last draw.
    /// </summary>
    protected bool _is_rendered;

    /// <summary>
    /// One stopwatch for all renderers, started when the type is first used; hover timestamps are
    /// readings of its ElapsedMilliseconds, so subtracting two readings gives a hover duration.
    /// </summary>
    private static Stopwatch _is_hovering_stopwatch = Stopwatch.StartNew();

    /// <summary>
    /// Set if the control is being hovered.
    /// </summary>
    protected bool _is_hovering;

    /// <summary>
    /// The point the control is being hovered at.
    /// </summary>
    protected DrawPoint _is_hovering_at;

    /// <summary>
    /// The millisecond time when the control started hovering.
    /// </summary>
    protected long? _is_hovering_since;

    /// <summary>
    /// Set if the control is in edit mode.
    /// </summary>
    protected bool _is_editing;

    /// <summary>
    /// Set if the control is being left clicked.
    /// </summary>
    protected bool _is_mouse_left_down_click;

    /// <summary>
    /// Set if the control is being left dragged.
    /// </summary>
    protected bool _is_mouse_left_down_drag;

    /// <summary>
    /// Set if the control is being right clicked.
    /// </summary>
    protected bool _is_mouse_right_down_click;

    /// <summary>
    /// The properties that would cause the control to invalidate when changed.
    /// </summary>
    protected List<string> _invalidating_properties = new List<string>();

    /// <summary>
    /// Set if the control has focus.
    /// </summary>
    protected bool _has_focus;

    /// <summary>
    /// The active tooltip.
    /// </summary>
    protected ALVITIA.Forms.TooltipControl _tooltip_control;

    /// <summary>
    /// Text color, font size, etc.
    /// </summary>
    protected TextPaint _textpaint_default;

    /// <summary>
    /// The deferred draw func.
    /// </summary>
    protected Action _deferred_draw_func;

    /// <summary>
    /// Gets the parent renderer.
    /// </summary>
    /// <value>The parent.</value>
    public SkiaBaseRenderer ParentRenderer
    {
      get { return _parent_renderer; }
      // _addChild sets this to the adding renderer and _removeChild sets it back to null.
      set { _parent_renderer = value; }
    }

    public IElementModel Model
    {
      get { return _model; }
    }

    public DrawRect BoundsPreviousDraw
    {
      get { return _bounds_previous_draw; }
    }

    public bool IsRendered
    {
      get { return _is_rendered; }
    }

    public bool IsHovering
    {
      get { return _is_hovering; }
    }

    public bool IsEditing
    {
      get { return _is_editing; }
    }

    public bool HasFocus
    {
      get { return _has_focus; }
    }

    public SkiaPlatform Platform
    {
      get { return _platform; }
    }

    public Wrapper Wrapper
    {
      get { return _wrapper; }
    }

    /// <summary>
    /// These five views all default to the same list; a subclass can override one to change which
    /// children are drawn, hit-tested, searched for focus, listed for debugging or checked by
    /// IsDescendentRenderer without changing the others.
    /// </summary>
    public virtual IEnumerable<SkiaBaseRenderer> _child_renderers_for_draw
    {
      get { return _child_renderers; }
    }

    public virtual IEnumerable<SkiaBaseRenderer> _child_renderers_for_hittest
    {
      get { return _child_renderers; }
    }

    public virtual IEnumerable<SkiaBaseRenderer> _child_renderers_for_findfocused
    {
      get { return _child_renderers; }
    }

    public virtual IEnumerable<SkiaBaseRenderer> _child_renderers_for_debug
    {
      get { return _child_renderers; }
    }

    public virtual IEnumerable<SkiaBaseRenderer> _child_renderers_for_descendence
    {
      get { return _child_renderers; }
    }

    public IEnumerable<SkiaBaseRenderer> ChildRenderers
    {
      get { return _child_renderers; }
    }

    /// <summary>
    /// Goes through the overridable debug view, whereas ChildRenderers always exposes the raw list.
    /// </summary>
    public IEnumerable<SkiaBaseRenderer> ChildRenderersForDebug
    {
      get { return _child_renderers_for_debug; }
    }

    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="T:ALVITIA.Skia.SkiaBaseRenderer"/> class.
    /// </summary>
    public SkiaBaseRenderer(SkiaPlatform platform, IElementModel model, object element)
    {
      _renderer_id = _renderer_id_counter++;
      _platform = platform;
      // The platform argument must be non-null, because its wrapper is read here.
      _wrapper = platform.Wrapper;
      _model = model;
      _element = element;

      // Register this renderer in the model.
      SkiaRegistrar.SetRenderer(model, this);

      // Register to signals from the ElementModel
      model.ChildAdded += ElementChildAdded;
      model.ChildRemoved += ElementChildRemoved;
      model.PropertyChanged += ElementPropertyChanged;

      // These signaled on parent
      _initRegisterChildren();
      // Subscribed only after the children already on the model have been added.
      model.ChildrenReordered += ElementChildrenReordered;

      // Set on the control that it is safe to update the renderer in the app.
      model.IsPlatformEnabled = true;

      // The native state is now consistent.
      model.IsNativeStateConsistent = true;

      // Invalidate the skia when these properties change.
      _invalidating_properties.AddRange(new string[]
      {
          nameof(IElementModel.IsVisible),
          nameof(IElementModel.IsEnabled),
          nameof(IElementModel.IsFocused),
          nameof(IElementModel.Width),
          nameof(IElementModel.Height)
      });

      // This virtual call runs during base construction, so an override executes before the
      // derived class's constructor body; it reads the current text color and font size from the
      // model.
      _updateTextPaintDefault();
    }

    /// <summary>
    /// Add the children that were already present from before .. probably never happens.
    /// </summary>
    protected virtual void _initRegisterChildren()
    {
      // Passing index -1 appends, so pre-existing children end up in the same order the model
      // lists them.
      foreach (var el in _model.GetLogicalChildren().ToArray()) // Make copy.
      {
        _registerChild(el);
        _addChild(el, -1);
      }
    }

    #endregion

    /// <summary>
    /// When the element property changes .. this is where we decide whether to invalidate.
    /// </summary>
    private void ElementPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      // Only exact property names in the list request a redraw: the five added in the constructor
      // plus any a subclass appends. The virtual hook below runs for every change either way.
      if (_invalidating_properties.Count > 0 && _invalidating_properties.Contains(e.PropertyName))
      {
        SendScheduleSkiaInvalidation();
      }
      _elementPropertyChanged(e);
    }

    /// <summary>
    /// When the element property changes .. this is where we decide if we want to adjust our properties.
    /// </summary>
    protected virtual void _elementPropertyChanged(PropertyChangedEventArgs e)
    {
      // _textpaint_default keeps the color and size it was built with, so it is rebuilt only when
      // one of these three properties changes.
      switch (e.PropertyName)
      {
        case "TextColorNormal":
        case "TextColorDisabled":
        case "FontSize":
          _updateTextPaintDefault();
          break;
      }
    }

    #region Children

    /// <summary>
    /// Child removed in forms.
    /// </summary>
    private void ElementChildRemoved(object sender, ElementModelEventArgs e)
    {
      _removeChild(e.Model);
    }

    /// <summary>
    /// Child added in forms.
    /// </summary>
    private void ElementChildAdded(object sender, ElementModelEventArgs e)
    {
      // Registration must come first so that the child's renderer exists when _addChild looks it
      // up.
      _registerChild(e.Model);
      // Linear scan for the child's position in the model; if it is not found the index stays -1
      // and the renderer is appended. Example: the model lists A, B, C and C was just added, so
      // the index is 2. The index is used as is in List.Insert, which needs it to be at most the
      // current renderer count, so the renderer list must stay in step with the model's children.
      int index = -1;
      int i = 0;
      foreach (var child in _model.GetLogicalChildren())
      {
        if (child == e.Model)
          index = i;
        i++;
      }
      _addChild(e.Model, index);
    }

    /// <summary>
    /// Registers the child model.
    /// </summary>
    /// <param name="child">Child.</param>
    protected void _registerChild(IElementModel child)
    {
      if (SkiaPlatform.IS_DEBUG)
      {
        Log.Debug($"register child: {child.GetType().Name} {child.StyleId} {_model.Platform}");
      }

      // The platform is copied from this model before EnsureRendererExists runs, because the
      // registrar reads it.
      child.Platform = _model.Platform; // Used by SkiaRegistrar.
      SkiaRegistrar.EnsureRendererExists(_wrapper, _platform, child);
    }

    /// <summary>
    /// Adds the child model.
    /// </summary>
    /// <param name="child">Child.</param>
    protected void _addChild(IElementModel child, int index)
    {
      // Both callers run _registerChild first, so a renderer exists for the child at this point.
      SkiaBaseRenderer child_renderer = SkiaRegistrar.GetRenderer(child);
      child_renderer.ParentRenderer = this;
      if (index != -1)
      {
        _child_renderers.Insert(index, child_renderer);
      }
      else
      {
        _child_renderers.Add(child_renderer);
      }
      // SendAdded runs after the parent link and list position are set, so _onAdded overrides
      // already see ParentRenderer. It also recurses into the child's own subtree. Z-order is
      // adjusted next, and the _addedChild hook runs last.
      child_renderer.SendAdded();
      EnsureZIndex();
      _addedChild(child_renderer);
    }

    /// <summary>
    /// Called on a child when a child is added to it.
    /// </summary>
    /// <param name="child_renderer">Child renderer.</param>
    protected virtual void _addedChild(SkiaBaseRenderer child_renderer)
    {
    }

    /// <summary>
    /// Removes the child model.
    /// </summary>
    /// <param name="child">Child.</param>
    protected void _removeChild(IElementModel child)
    {
      // Mirrors _addChild in reverse: the removed signal reaches the subtree while ParentRenderer
      // is still set, then the link is cleared and the renderer is dropped from the list by
      // reference.
      SkiaBaseRenderer child_renderer = SkiaRegistrar.GetRenderer(child);
      child_renderer.SendRemoved();
      child_renderer.ParentRenderer = null;
      _child_renderers.Remove(child_renderer);
    }

    #endregion

    /// <summary>
    /// Sends the added signal.
    /// </summary>
    public void SendAdded()
    {
      // Pre-order: this node's hook fires before any descendant's.
      _onAdded();
      foreach (var child in _child_renderers)
      {
        child.SendAdded();
      }
    }

    /// <summary>
    /// Sends the removed signal.
    /// </summary>
    public void SendRemoved()
    {
      // Pre-order, like SendAdded: this node is notified before its descendants.
      _onRemoved();
      foreach (var child in _child_renderers)
      {
        child.SendRemoved();
      }
    }

    /// <summary>
    /// Raises the added event.
    /// </summary>
    protected virtual void _onAdded()
    {
    }

    /// <summary>
    /// Raises the removed event.
    /// </summary>
    protected virtual void _onRemoved()
    {
    }

    /// <summary>
    /// Ensures the z index.
    /// </summary>
    protected virtual void EnsureZIndex()
    {
    }

    /// <summary>
    /// Is a renderer a descendent?
    /// </summary>
    public bool IsDescendentRenderer(SkiaBaseRenderer possible_descendent, int depth = 0)
    {
      // Depth-first search through _child_renderers_for_descendence that stops at the first match.
      // A renderer is not its own descendant, and a renderer with no children returns false.
      bool result = false;
      foreach(var child in _child_renderers_for_descendence)
      {
        if(child == possible_descendent || child.IsDescendentRenderer(possible_descendent, depth + 1))
        {
          result = true;
          break;
        }
      }
      return result;
    }

    /// <summary>
    /// Sends a request to queue a skia draw/redraw at some point in UI.
    /// </summary>
    public void SendScheduleSkiaInvalidation()
    {
      // Only asks the host to schedule a redraw; the draw itself happens later, so several calls
      // in one event cost one redraw request each, not one draw each.
      _platform.Host.SendScheduleSkiaInvalidation();
    }

    /// <summary>
    /// Convert to string.
    /// </summary>
    public override string ToString()
    {
      // Format is "<renderer type> #<id>: <model type> '<StyleId>'".
      return $"{GetType().Name} #{_renderer_id}: {_model.GetType().Name} '{_model.StyleId}'";
    }

    #region Native Methods

    /// <summary>
    /// Updates the text paint default.
    /// </summary>
    protected virtual void _updateTextPaintDefault()
    {
      // Builds a new TextPaint each time instead of changing the old one.
      _textpaint_default = new TextPaint(
        _wrapper,
        _getTextColor(),
        _getFontSize());
    }

    /// <summary>
    /// When the z-order of the children has changed.
    /// </summary>
    private void ElementChildrenReordered(object sender, EventArgs e)
    {
      _ensureChildOrder();
    }

    /// <summary>
    /// Ensures the child order.
    /// </summary>
    private void _ensureChildOrder()
    {
    }

    #endregion

    #region Skia Draw

    /// <summary>
    /// Draws this node and then its subtree into bounds, which are canvas coordinates already
    /// offset, translated and possibly clipped by the parent's _drawChildren.
    /// </summary>
    public void SendDraw(ICanvas canvas, DrawInfo draw_info, DrawRect bounds)
    {
      IElementModel model = _model;

      // Stored before the visibility check, so even a hidden node keeps the rect it was given. Hit
      // testing and the local-coordinate conversions in the mouse and hover handlers read this
      // value.
      _bounds_previous_draw = bounds;
      _is_rendered = model.IsVisible;
      // Cleared each frame so that a callback gathered in an earlier draw cannot run again.
      _deferred_draw_func = null;

      // An invisible node skips its whole subtree, and IsRendered reports false.
      if (!_is_rendered)
        return;

      // Layering order: background first, then own content, then the border over it, then children
      // over everything. When _shouldDraw returns false all four steps are skipped, children
      // included.
      if (_shouldDraw(canvas, draw_info, bounds))
      {
        _drawBackground(canvas, draw_info, bounds);
        _draw(canvas, draw_info, bounds);
        _drawBorder(canvas, draw_info, bounds);
        _drawChildren(canvas, draw_info, bounds);
      }

      // The debug label is drawn at the top-left corner whether or not _shouldDraw allowed
      // drawing.
      if (SkiaPlatform.IS_DEBUG)
      {
        canvas.DrawText(
          _model.Element.GetType().Name,
          new DrawPoint(bounds.Left, bounds.Top),
          textpaint: TextPaint.GetDebugTextPaint(_wrapper));
      }
    }

    /// <summary>
    /// Gets the deferred draw func.
    /// </summary>
    public Action GetDeferredDrawFunc()
    {
      // The parent's _drawChildren reads this right after SendDraw so that the callback can be
      // merged upward.
      return _deferred_draw_func;
    }

    /// <summary>
    /// Sends the deferred draw.
    /// </summary>
    public void SendDeferredDraw()
    {
      // Runs the combined callback at most once per draw, then clears it.
      if (_deferred_draw_func != null)
      {
        _deferred_draw_func();
        _deferred_draw_func = null;
      }
    }

    protected virtual bool _shouldDraw(ICanvas canvas, DrawInfo draw_info, DrawRect bounds) { return true; }
    /// <summary>
    /// Defaults: always draw, and clip children to this node's bounds.
    /// </summary>
    protected virtual bool _getChildrenClippedToBounds() { return true; }
    protected virtual void _drawChildren(ICanvas canvas, DrawInfo draw_info, DrawRect bounds)
    {
      bool is_children_clipped_to_bounds = _getChildrenClippedToBounds();
      foreach (var renderer in _child_renderers_for_draw)
      {
        IElementModel child_model = renderer.Model;
        // The child's Bounds are relative to this node. Example: this node at Left 100, Top 50 and
        // a child Bounds of X 10, Y 20 gives a child rect starting at (110, 70); with TranslationX
        // 5 it becomes (115, 70).
        DrawRect child_bounds = child_model.Bounds.ToDrawRect();
        child_bounds.Offset(bounds.Left, bounds.Top);
        child_bounds.Offset((float)child_model.TranslationX, (float)child_model.TranslationY);
        if (is_children_clipped_to_bounds)
        {
          // With clipping, a child that extends past this node gets the smaller intersected rect.
          // That smaller rect is what the child stores for hit testing.
          child_bounds.Intersect(bounds);
        }
        renderer.SendDraw(canvas, draw_info, child_bounds);
        var deferred_draw_func = renderer.GetDeferredDrawFunc();
        if (deferred_draw_func != null)
        {
          // Delegate += appends in draw order, and this node's combined delegate is in turn
          // collected by its parent, so deferred drawing bubbles up to whichever caller runs
          // SendDeferredDraw.
          _deferred_draw_func += deferred_draw_func;
        }
      }
    }

    protected virtual void _drawBackground(ICanvas canvas, DrawInfo draw_info, DrawRect bounds)
    {
      var background_color = _getBackgroundColor();
      // Skipped when the color is the default (unset) value or fully transparent.
      if (!background_color.IsDefault && background_color.A != 0)
      {
        canvas.DrawRectFill(bounds, background_color);
      }
    }

    protected virtual void _drawBorder(ICanvas canvas, DrawInfo draw_info, DrawRect bounds)
    {
      var border_color = _getBorderColor();
      if (!border_color.IsDefault && border_color.A != 0)
      {
        var border_locations = _getBorderLocations();
        // All four sides give one rectangle stroke; otherwise each requested side is drawn as its
        // own line. For example, left and bottom only gives two lines.
        if (border_locations.top && border_locations.left && border_locations.bottom && border_locations.right)
        {
          canvas.DrawRectStroke(
            bounds,
            border_color);
        }
        else
        {
          // Just left
          if (border_locations.left)
          {
            canvas.DrawLineStroke(
              new DrawPoint(bounds.Left, bounds.Top),
              new DrawPoint(bounds.Left, bounds.Bottom),
              border_color);
          }
          // Just top
          if (border_locations.top)
          {
            canvas.DrawLineStroke(
              new DrawPoint(bounds.Left, bounds.Top),
              new DrawPoint(bounds.Right, bounds.Top),
              border_color);
          }
          // Just right
          if (border_locations.right)
          {
            canvas.DrawLineStroke(
              new DrawPoint(bounds.Right, bounds.Top),
              new DrawPoint(bounds.Right, bounds.Bottom),
              border_color);
          }
          // Just bottom
          if (border_locations.bottom)
          {
            canvas.DrawLineStroke(
              new DrawPoint(bounds.Left, bounds.Bottom),
              new DrawPoint(bounds.Right, bounds.Bottom),
              border_color);
          }
        }
      }
    }

    /// <summary>
    /// Hook for the node's own content, drawn between background and border.
    /// </summary>
    protected virtual void _draw(ICanvas canvas, DrawInfo draw_info, DrawRect bounds) 
    {
    }

    #endregion

    #region Native HitTest

    public void DoHitTest(IHitTestPurpose purposes, DrawPoint p, HitTestResult res, int depth)
    {
      // An invisible or InputTransparent node hides its whole subtree from hit testing.
      if (!_model.IsVisible || _model.InputTransparent)
      {
        return;
      }
      // This node is tested before its children, and each match overwrites the result. So the last
      // node visited that matches keeps the slot: children win over parents, and later siblings
      // win over earlier ones.
      _doHitTest(purposes, p, res, depth);
      _doHitTestChildren(purposes, p, res, depth);
    }

    protected virtual void _doHitTestChildren(IHitTestPurpose purposes, DrawPoint p, HitTestResult res, int depth)
    {
      // The last renderer in the list is assumed to be on-top of the renderer before it.
      foreach (var renderer in _child_renderers_for_hittest)
      {
        renderer.DoHitTest(purposes, p, res, depth + 1);
      }
    }

    protected virtual void _doHitTest(IHitTestPurpose purposes, DrawPoint p, HitTestResult res, int depth)
    {
      // The first delegate decides a match for each purpose: FOCUS_REMOVE bypasses _canHitTest and
      // needs only the point check, while every other purpose needs both checks. The second and
      // third delegates write a match into the per-purpose and overall results.
      purposes.Check(
        purp => ((purp == HitTestPurposeKind.FOCUS_REMOVE || _canHitTest(purp)) && _checkHitTest(purp, p)),
        (i, r) =>
        {
          if (r)
          {
            res.SingleResults[i].Renderer = this;
            res.SingleResults[i].Depth = depth;
          }
        },
        (r) =>
        {
          if (r)
          {
            res.Renderer = this;
            res.Depth = depth;
          }
        }
      );
    }

    protected virtual bool _checkHitTest(HitTestPurposeKind purpose, DrawPoint p)
    {
      // Compares the point with the rect stored by the last SendDraw; both are canvas coordinates.
      return _bounds_previous_draw.Contains(p);
    }

    protected virtual bool _canHitTest(HitTestPurposeKind purpose)
    {
      // HOVER needs a tooltip, a tap gesture, click absorption or an IHoverEvents element. Left
      // click needs a tap gesture, click absorption or ITouchEffectEvents. FOCUS_GET always
      // qualifies, and any other kind returns false.
      switch(purpose)
      {
        case HitTestPurposeKind.HOVER:
          return _model.CanHaveTooltip()
            || _model.HasTapGesture()
            || _model.CanAbsorbClicks()
            || _element is IHoverEvents;
        case HitTestPurposeKind.BUTTON_LEFT_CLICK:
          return _model.HasTapGesture()
            || _model.CanAbsorbClicks()
            || _element is ITouchEffectEvents;
        case HitTestPurposeKind.FOCUS_GET:
          return true;
      }
      return false;
    }

    #endregion

    #region Native FindFocusedElement

    /// <summary>
    /// Finds the focused element.
    /// </summary>
    /// <returns>The focused element.</returns>
    public SkiaBaseRenderer FindFocusedElement()
    {
      List<SkiaBaseRenderer> list = new List<SkiaBaseRenderer>();
      FindFocusedElements(list);
      // The first focused renderer in pre-order, or null when none is found.
      return list.FirstOrDefault();
    }

    /// <summary>
    /// Finds the focused element.
    /// </summary>
    /// <returns>The focused element.</returns>
    public List<SkiaBaseRenderer> FindFocusedElements()
    {
      List<SkiaBaseRenderer> result = new List<SkiaBaseRenderer>();
      FindFocusedElements(result);
      return result;
    }

    /// <summary>
    /// Finds the focused element.
    /// </summary>
    /// <returns>The focused element.</returns>
    public void FindFocusedElements(List<SkiaBaseRenderer> result)
    {
      if (!_model.IsVisible || _model.InputTransparent)
      {
        return;
      }
      // Once a focused node is found its descendants are not searched, but its siblings still are,
      // so the list can hold more than one renderer.
      if (_has_focus)
      {
        result.Add(this);
        return;
      }
      foreach (var renderer in _child_renderers_for_findfocused)
      {
        renderer.FindFocusedElements(result);
      }
    }

    /// <summary>
    /// Focus the other focusable input element with an offset.
    /// </summary>
    /// <param name="index_offset">Index offset.</param>
    public bool FocusOtherFocusableInputElement(int index_offset)
    {
      // Meant to be called on a root: it finds the focused renderer and all focusable inputs
      // beneath, then moves focus by the offset without wrapping. Example: list A, B, C with B
      // focused and offset +1 focuses C; offset -1 from A gives -1, so nothing changes and false
      // is returned.
      bool result = false;
      SkiaBaseRenderer focused_element = FindFocusedElement();
      List<SkiaBaseRenderer> list = new List<SkiaBaseRenderer>();
      FindFocusableInputElements(list);
      Log.RemoveLater($"focused_element: {focused_element}");
      foreach (var z in list)
      {
        Log.RemoveLater($"focusable_elements: {z}");
      }
      // IndexOf gives -1 when nothing is focused (null) or the focused renderer is not in the
      // focusable list, so the method returns false.
      int index = list.IndexOf(focused_element);
      if (index != -1)
      {
        int new_index = index + index_offset;
        if (new_index >= 0 && new_index < list.Count)
        {
          var focused_element_new = list[new_index];
          Log.RemoveLater($"focused_element_new: {focused_element_new}");
          // The old element loses focus before the new one gains it.
          focused_element.SendUnfocus();
          focused_element_new.SendFocus();
          result = true;
        }
      }
      return result;
    }

    /// <summary>
    /// Finds the focusable input element from.
    /// </summary>
    /// <param name="result">Result.</param>
    public void FindFocusableInputElements(List<SkiaBaseRenderer> result)
    {
      if (!_model.IsVisible || _model.InputTransparent)
      {
        return;
      }
      // A focusable input's children are not searched for further focusable inputs.
      if (IsFocusableInputElement())
      {
        result.Add(this);
        return;
      }
      foreach (var renderer in _child_renderers_for_findfocused)
      {
        renderer.FindFocusableInputElements(result);
      }
    }

    /// <summary>
    /// If I have focus, and this renderer says it will grab focus, wouldn't my focus be lost?
    /// </summary>
    public bool WouldGrabFocusFrom(SkiaBaseRenderer already_focused_renderer)
    {
      return _wouldGrabFocusFrom(already_focused_renderer);
    }

    /// <summary>
    /// Default is true; subclasses can return false to keep another renderer's focus.
    /// </summary>
    protected virtual bool _wouldGrabFocusFrom(SkiaBaseRenderer already_focused_renderer)
    {
      return true; 
    }

    /// <summary>
    /// If this renderer has focus, and this renderer says it will give focus to new_focused_renderer, wouldn't my focus be lost?
    /// </summary>
    public bool WouldGiveFocusTo(SkiaBaseRenderer new_focused_renderer)
    {
      return _wouldGiveFocusTo(new_focused_renderer);
    }

    protected virtual bool _wouldGiveFocusTo(SkiaBaseRenderer new_focused_renderer)
    {
      return true;
    }

    /// <summary>
    /// Is this a focusable input element renderer?
    /// </summary>
    public bool IsFocusableInputElement()
    {
      return _isFocusableInputElement();
    }

    /// <summary>
    /// Default false, so only subclasses that override this appear in FindFocusableInputElements.
    /// </summary>
    protected virtual bool _isFocusableInputElement()
    {
      return false; 
    }

    #endregion

    #region Native SendHover
    public void SendHoverState(DrawPoint p, bool value)
    {
      // A hover start is timed only on the first true; a false clears the timer and closes any
      // tooltip.
      if (!_is_hovering_since.HasValue && value)
      {
        _is_hovering_since = _is_hovering_stopwatch.ElapsedMilliseconds;
      }
      else if (_is_hovering_since.HasValue && !value)
      {
        _is_hovering_since = null;
        _handleHideTooltip();
      }
      // Moving restarts the timer, so the tooltip delay counts from the last movement. Example:
      // hovering at (10,10) since 500 ms, then moving to (12,10) at 550 ms, resets the start to
      // 550. An empty stored point is simply replaced without a restart. The stored point is not
      // cleared when hovering ends.
      if (_is_hovering_since.HasValue)
      {
        if (_is_hovering_at.IsEmpty)
        {
          _is_hovering_at = p;
        }
        else if (_is_hovering_at != p)
        {
          _is_hovering_at = p;
          _is_hovering_since = _is_hovering_stopwatch.ElapsedMilliseconds;
        }
      }
      _is_hovering = value;
      _handleHover(p, value);
      // Every hover update requests a redraw, since colors depend on _is_hovering.
      SendScheduleSkiaInvalidation();
    }

    public void SendStillHovering()
    {
      DrawPoint last_mouse_draw_start_location = _is_hovering_at;
      if (_tooltip_control == null && _canHaveTooltip(last_mouse_draw_start_location))
      {
        // A tooltip shows once more than 100 ms have passed since the hover start or last move.
        // Example: start 1000, now 1101 shows it; now 1100 does not. It is attempted only while no
        // tooltip is open.
        if (_is_hovering_since.HasValue && (_is_hovering_stopwatch.ElapsedMilliseconds - _is_hovering_since.Value) > 100)
        {
          _handleShowTooltip(last_mouse_draw_start_location);
        }
      }
    }

    protected virtual void _handleHover(DrawPoint p, bool value)
    {
      if (_element is IHoverEvents hover)
      {
        hover.SendHover(new Point(p.X - BoundsPreviousDraw.Left, p.Y - BoundsPreviousDraw.Top), value);
      }
    }
    #endregion

    #region Native that deal with tooltips
    protected virtual bool _canHaveTooltip(DrawPoint p)
    {
      return _model.CanHaveTooltip();
    }
    protected virtual void _handleShowTooltip(DrawPoint p)
    {
      // By default the root is the element itself as a VisualElement, so a model-only element gets
      // no tooltip unless a subclass overrides _getTooltipRootElement.
      VisualElement ve_root = _getTooltipRootElement(p);
      if (ve_root == null)
        return;
      var tooltip_control = _getTooltipElement(p);
      if (DesktopContextMenuContainer.CreateTooltip(
        ve_root,
        p,
        tooltip_control))
      {
        // Any open tooltip is closed first, and the new one is kept only if Open succeeds.
        _tooltip_control?.Close();
        if (tooltip_control.Open())
        {
          _tooltip_control = tooltip_control;
        }
      }
    }
    protected virtual void _handleHideTooltip()
    {
      _tooltip_control?.Close();
      _tooltip_control = null;
    }
    protected virtual TooltipControl _getTooltipElement(DrawPoint p)
    {
      // A new TooltipControl is built on each show.
      return new TooltipControl(_model.GetWindowContext(), _model.GetTooltipElement());
    }
    protected virtual VisualElement _getTooltipRootElement(DrawPoint p)
    {
      return _element as VisualElement;
    }
    #endregion

    #region Mouse Events

    /// <summary>
    /// Marks the left button down and requests a redraw before the handler runs. An unhandled press
    /// (false) asks the host to give focus back to the canvas.
    /// </summary>
    public bool SendMouseLeftDown(DrawPoint p)
    {
      Log.RemoveLater($"SendMouseLeftDown: {GetType().Name}, {p}");
      _is_mouse_left_down_click = true;
      SendScheduleSkiaInvalidation();
      bool result = _handleMouseLeftDown(p);
      if (!result)
      {
        _platform.Host.GiveFocusToCanvas = true;
      }
      return result;
    }

    protected virtual bool _handleMouseLeftDown(DrawPoint p)
    {
      if (_element is ITouchEffectEvents effect)
      {
        // Converts to element-local coordinates. Example: stored bounds Left 100, Top 50 and p at
        // (130, 70) gives (30, 20).
        return effect.SendPressed(new Point(p.X - BoundsPreviousDraw.Left, p.Y - BoundsPreviousDraw.Top));
      }
      // Without touch-effect events, a press counts as handled exactly when the model has a tap
      // gesture; the tap itself is invoked on release.
      return _model.HasTapGesture();
    }

    public bool SendMouseLeftUp(DrawPoint p)
    {
      Log.RemoveLater($"SendMouseLeftUp: {GetType().Name}, {p}");
      _is_mouse_left_down_click = false;
      SendScheduleSkiaInvalidation();
      return _handleMouseLeftUp(p);
    }

    protected virtual bool _handleMouseLeftUp(DrawPoint p)
    {
      if (_element is ITouchEffectEvents effect)
      {
        return effect.SendReleased(new Point(p.X - BoundsPreviousDraw.Left, p.Y - BoundsPreviousDraw.Top));
      }
      // The tap gesture fires on release, and its return value becomes the result.
      return _model.InvokeTapGesture();
    }

    public bool SendMouseLeftCancel(DrawPoint p)
    {
      Log.RemoveLater($"SendMouseLeftCancel: {GetType().Name}, {p}");
      _is_mouse_left_down_click = false;
      SendScheduleSkiaInvalidation();
      return _handleMouseLeftCancel(p);
    }

    protected virtual bool _handleMouseLeftCancel(DrawPoint p)
    {
      return true;
    }

    public bool SendMouseRightDown(DrawPoint p)
    {
      Log.RemoveLater($"SendMouseRightDown: {GetType().Name}, {p}");
      _is_mouse_right_down_click = true;
      SendScheduleSkiaInvalidation();
      bool result = _handleMouseRightDown(p);
      if (!result)
      {
        _platform.Host.GiveFocusToCanvas = true;
      }
      return result;
    }

    /// <summary>
    /// Right-button handling uses the same tap gesture as the left: a press reports it, and the
    /// release invokes it.
    /// </summary>
    protected virtual bool _handleMouseRightDown(DrawPoint p)
    {
      return _model.HasTapGesture();
    }

    public bool SendMouseRightUp(DrawPoint p)
    {
      Log.RemoveLater($"SendMouseRightUp: {GetType().Name}, {p}");
      _is_mouse_right_down_click = false;
      SendScheduleSkiaInvalidation();
      return _handleMouseRightUp(p);
    }

    protected virtual bool _handleMouseRightUp(DrawPoint p)
    {
      return _model.InvokeTapGesture();
    }

    public bool SendMouseRightCancel(DrawPoint p)
    {
      Log.RemoveLater($"SendMouseRightCancel: {GetType().Name}, {p}");
      _is_mouse_right_down_click = false;
      SendScheduleSkiaInvalidation();
      return _handleMouseRightCancel(p);
    }

    protected virtual bool _handleMouseRightCancel(DrawPoint p)
    {
      return true;
    }

    /// <summary>
    /// Unlike the button methods, the wheel sets no state and requests no redraw.
    /// </summary>
    public bool SendMouseWheel(DrawPoint p, int delta)
    {
      return _handleMouseWheel(p, delta);
    }

    protected virtual bool _handleMouseWheel(DrawPoint p, int delta)
    {
      return false;
    }

    public bool SendMouseDragStart(DrawPoint p)
    {
      Log.RemoveLater($"SendMouseDragStart: {GetType().Name}, {p}");
      // The drag flag also counts as left-down in _getInteractionState, so colors stay pressed
      // during a drag.
      _is_mouse_left_down_drag = true;
      SendScheduleSkiaInvalidation();
      bool result = _handleMouseDragStart(p);
      if(!result)
      {
        _platform.Host.GiveFocusToCanvas = true;
      }
      return result;
    }

    protected virtual bool _handleMouseDragStart(DrawPoint p)
    {
      return false;
    }

    public bool SendMouseDragStop(SkiaDragEventArgs e)
    {
      Log.RemoveLater($"SendMouseDragStop: {GetType().Name}, {e.PointCurrent}");
      _is_mouse_left_down_drag = false;
      SendScheduleSkiaInvalidation();
      return _handleMouseDragStop(e);
    }

    protected virtual bool _handleMouseDragStop(SkiaDragEventArgs e)
    {
      return false;
    }

    public bool SendMouseDragCancel(SkiaDragEventArgs e)
    {
      Log.RemoveLater($"SendMouseDragCancel: {GetType().Name}, {e.PointCurrent}");
      _is_mouse_left_down_drag = false;
      SendScheduleSkiaInvalidation();
      return _handleMouseDragCancel(e);
    }

    protected virtual bool _handleMouseDragCancel(SkiaDragEventArgs p)
    {
      return false;
    }

    public void SendMouseDragMove(SkiaDragEventArgs e)
    {
      SendScheduleSkiaInvalidation();
      // The handler's return value is discarded; a drag move reports nothing to the caller.
      _handleMouseDragMove(e);
    }

    protected virtual bool _handleMouseDragMove(SkiaDragEventArgs e)
    {
      return false;
    }

    #endregion

    #region Native Focus

    public bool SendKeyDown(SkiaKey key)
    {
      return _handleKeyDown(key);
    }

    /// <summary>
    /// Key and text hooks default to false, meaning unhandled.
    /// </summary>
    protected virtual bool _handleKeyDown(SkiaKey key)
    {
      return false;
    }

    public bool SendKeyUp(SkiaKey key)
    {
      return _handleKeyUp(key);
    }

    protected virtual bool _handleKeyUp(SkiaKey key)
    {
      return false;
    }

    public bool SendTextInput(string text)
    {
      return _handleTextInput(text);
    }

    protected virtual bool _handleTextInput(string text)
    {
      return false;
    }

    public void SendFocus()
    {
      // The flag is set before _handleFocus and cleared after _handleUnfocus, so both hooks run
      // while _has_focus is true.
      _has_focus = true;
      _handleFocus();
    }

    public void SendUnfocus()
    {
      _handleUnfocus();
      _has_focus = false;
    }

    protected virtual void _handleFocus()
    {
    }

    protected virtual void _handleUnfocus()
    {
    }

    #endregion

    #region Native Measure

    public SizeRequest GetDesiredSizeRequest(int width, int height, bool is_width_specified, bool is_height_specified)
    {
      // The default desired size is an empty Size, so subclasses must override _getDesiredSize to
      // measure anything.
      return new SizeRequest(_getDesiredSize(width, height, is_width_specified, is_height_specified));
    }

    protected virtual Size _getDesiredSize(int width, int height, bool is_width_specified, bool is_height_specified)
    {
      return new Size();
    }

    #endregion

    #region Native Colors

    protected virtual ControlInteractionState _getInteractionState()
    {
      // IsMouseLeftDown is true for either a click or a drag.
      return new ControlInteractionState
      {
        IsHovering = _is_hovering,
        IsEditing = _is_editing,
        IsMouseLeftDown = _is_mouse_left_down_click || _is_mouse_left_down_drag
      };
    }

    /// <summary>
    /// Colors are recomputed from the current interaction state on every call; hover, press and
    /// edit state changes take effect at the next draw.
    /// </summary>
    protected virtual Color _getBackgroundColor()
    {
      return _model.GetBackgroundColor(_getInteractionState());
    }

    protected virtual Color _getTextColor()
    {
      return _model.GetTextColor(_getInteractionState());
    }

    protected virtual Color _getBorderColor()
    {
      return _model.GetBorderColor(_getInteractionState());
    }

    protected virtual (bool left, bool top, bool right, bool bottom) _getBorderLocations()
    {
      // The default of all four sides makes _drawBorder stroke a single rectangle.
      return (true, true, true, true);
    }

    #endregion

    #region Native Dimensions

    protected virtual float _getBorderLength()
    {
      return _model.GetBorderLength();
    }

    #endregion

    #region Native Font

    protected virtual double _getFontSize()
    {
      // Read by _updateTextPaintDefault when the text paint is built or rebuilt.
      return _model.GetFontSize();
    }

    #endregion
  }
}
