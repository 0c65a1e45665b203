/*
 * Connects one Xamarin.Forms VisualElement to one HtmlElement and keeps the two in step. The
 * constructor registers the renderer, builds its HTML through the derived factory and subscribes
 * to element events. It then registers the existing children and pushes every property once.
 * Browser messages arrive through ReceiveValueFromRenderer: a derived renderer sees each one
 * first, the default mouse and scroll handling runs only if it is not handled, and a full property
 * pass always follows. Child management keeps _child_renderers, the HTML child order and each
 * child's _parent_renderer in agreement, and tells whole subtrees when they are added or removed.
 */
using ALVITIA;
using ALVITIA.Forms;
using ALVITIA.Forms.Properties;
using ALVITIA.Logging;
using ALVITIA.Web.Html;
using ALVITIA.Web.Js;
using ALVITIA.Web.Messaging;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Xamarin.Forms;

namespace ALVITIA.Web
{
    public abstract partial class WebBaseRenderer
    {
        /// <summary>
        /// Unique per renderer and used only to tell renderers apart in ToString.
        /// </summary>
        protected readonly long _renderer_id;
        protected readonly Wrapper _wrapper;
        protected readonly VisualElement _visual_element;
        protected readonly HtmlElement _html_element;
        /// <summary>
        /// Kept in the same order as the child HTML elements, because _addChild inserts the HTML at
        /// the renderer's index in this list.
        /// </summary>
        protected readonly List<WebBaseRenderer> _child_renderers;
        /// <summary>
        /// Set by the parent's _addChild and cleared by its _removeChild, so it is null for a root
        /// or a detached renderer.
        /// </summary>
        protected WebBaseRenderer _parent_renderer;
        /// <summary>
        /// Updated by the mousedown, mouseup, mouseenter and mouseleave messages; it is never reset
        /// anywhere else here.
        /// </summary>
        protected ControlInteractionState _interaction_state;

        /// <summary>
        /// Post-incremented in the constructor, so the first renderer gets id 1, the next 2, and so
        /// on.
        /// </summary>
        private static long _renderer_id_counter = 1;
        /// <summary>
        /// Last scroll position reported by the browser, kept so the next scroll message can report
        /// the old vertical position.
        /// </summary>
        private double _scroll_x_previous;
        private double _scroll_y_previous;

        /// <summary>
        /// Called from the base constructor, so it runs before any derived constructor body and
        /// must not rely on fields that body sets.
        /// </summary>
        protected abstract HtmlElement __internal_createHtml();

        public VisualElement Element => _visual_element;
        public Wrapper Wrapper => _wrapper;
        public HtmlElement Html => _html_element;
        public IEnumerable<WebBaseRenderer> ChildRenderers => _child_renderers;

        #region constructor

        public WebBaseRenderer(Wrapper wrapper, VisualElement element)
        {
            _renderer_id = _renderer_id_counter++;
            _child_renderers = new List<WebBaseRenderer>();
            _wrapper = wrapper;
            _visual_element = element;

            // The element is mapped to this renderer before its HTML is built and before children
            // are registered.
            WebRegistrar.SetRenderer(element, this);
            _html_element = __internal_createHtml();
            _html_element.Data["XamarinFormsControlType"] = _visual_element?.GetType().Name;
            _html_element.Data["XamarinFormsRendererType"] = GetType().Name;
            HtmlElementReferences.AddReference(this);

            // These handlers are attached before the existing children are registered; later
            // additions and removals then go through ElementChildAdded and ElementChildRemoved.
            element.ChildAdded += ElementChildAdded;
            element.ChildRemoved += ElementChildRemoved;
            element.PropertyChanged += ElementPropertyChanged;
            element.BatchCommitted += ElementBatchCommitted;
            _initRegisterChildren();

            element.ChildrenReordered += ElementChildrenReordered;
            element.IsPlatformEnabled = true;
            element.IsNativeStateConsistent = true;
            // A full pass with should_render false, so the initial state reaches the HTML without
            // asking for a render.
            UpdateElementProperties(false);
        }

        #endregion

        #region message handlers

        /// <summary>
        /// For example "mousedown" with {"x":"10","y":"4"} presses the element at (10,4). Whatever
        /// the key, the method ends with a full property pass.
        /// </summary>
        public void ReceiveValueFromRenderer(string key, string value)
        {
            // A derived renderer that sets handled to true replaces the whole default branch
            // below, but the final property pass still runs.
            _receiveValueFromRenderer(key, value, out var handled);
            if (!handled)
            {
                if (key == "mousedown")
                {
                    // The value is a JSON object of strings; a missing "x" or "y" counts as 0.
                    var dic = value.FromJson<Dictionary<string, string>>();
                    var x = dic.TryGetValue("x", out var x_value) ? x_value.ToDouble() : 0;
                    var y = dic.TryGetValue("y", out var y_value) ? y_value.ToDouble() : 0;
                    _interaction_state.IsMouseLeftDown = true;
                    // Touch-effect elements take the position. Other elements that are button
                    // controllers are pressed without one.
                    if (_visual_element is ITouchEffectEvents tee)
                    {
                        tee.SendPressed(new Point(x, y));
                    }
                    else
                    {
                        if (_visual_element is IButtonController bc)
                            bc.SendPressed();
                    }
                }
                else if (key == "mouseup")
                {
                    var dic = value.FromJson<Dictionary<string, string>>();
                    var x = dic.TryGetValue("x", out var x_value) ? x_value.ToDouble() : 0;
                    var y = dic.TryGetValue("y", out var y_value) ? y_value.ToDouble() : 0;
                    _interaction_state.IsMouseLeftDown = false;
                    if (_visual_element is ITouchEffectEvents tee)
                    {
                        tee.SendReleased(new Point(x, y));
                    }
                    else
                    {
                        if (_visual_element is IButtonController bc)
                        {
                            // Released is raised before Clicked. The click is raised on every
                            // mouseup that reaches a button controller.
                            bc.SendReleased();
                            bc.SendClicked();
                        }
                        else if (_visual_element is View view)
                        {
                            // Views that are neither touch-effect elements nor buttons run the
                            // Command of each TapGestureRecognizer with a null parameter.
                            // Recognizers without a Command are skipped.
                            var tapGestureRecognizers = view.GestureRecognizers.OfType<TapGestureRecognizer>();

                            if (tapGestureRecognizers != null && tapGestureRecognizers.Count() > 0)
                            {
                                foreach (var x_tapGestureRecognizer in tapGestureRecognizers)
                                {
                                    x_tapGestureRecognizer.Command?.Execute(null);
                                }
                            }
                        }
                    }
                }
                else if (key == "mouseenter")
                {
                    _interaction_state.IsHovering = true;
                }
                else if (key == "mouseleave")
                {
                    _interaction_state.IsHovering = false;
                    // Leaving the element also clears the left-button flag, so a press that ends
                    // outside does not stay recorded.
                    _interaction_state.IsMouseLeftDown = false;
                }
                else if (key == "mousemove")
                {
                    var dic = value.FromJson<Dictionary<string, string>>();
                    var x = dic.TryGetValue("x", out var x_value) ? x_value.ToDouble() : 0;
                    var y = dic.TryGetValue("y", out var y_value) ? y_value.ToDouble() : 0;
                    // Only IHoverEvents elements receive the pointer position; for other elements
                    // a mousemove changes nothing.
                    if (_visual_element is IHoverEvents hover_events)
                    {
                        hover_events.SendHover(new Point(x, y), true);
                    }
                }
                else if (key == "scroll")
                {
                    var dic = value.FromJson<Dictionary<string, string>>();
                    var x = dic.TryGetValue("x", out var x_value) ? x_value.ToDouble() : 0;
                    var y = dic.TryGetValue("y", out var y_value) ? y_value.ToDouble() : 0;
                    if (_visual_element is ScrollView sv)
                    {
                       sv.SetScrolledPosition(x, y);
                    }

                    var cmd = ScrollProperties.GetScollInterceptionCommand(_visual_element);
                    // Runs before _scroll_y_previous is updated, so Old is the previous message's
                    // y. For example, 100 then 140 gives Old 100 and New 140, and the first scroll
                    // reports Old 0.
                    cmd?.Execute(new ScollInterceptionEventArgs() { ScrollPositionVerticalOld = _scroll_y_previous, ScrollPositionVerticalNew = y });

                    // use variable to track scrolling
                    _scroll_x_previous = x;
                    _scroll_y_previous = y;
                }
            }

            // Runs for every message, handled or not.
            UpdateElementProperties(true);
        }

        /// <summary>
        /// The default leaves every message unhandled. Overrides call this first and set handled to
        /// true for keys they take over.
        /// </summary>
        protected virtual void _receiveValueFromRenderer(string key, string value, out bool handled)
        {
            handled = false;
        }

        #endregion

        #region children support

        /// <summary>
        /// index is this child renderer's position in _child_renderers, so HTML order follows
        /// renderer order.
        /// </summary>
        protected virtual void _addHtmlChild(int index, VisualElement child, WebBaseRenderer child_renderer)
        {
            _html_element.Insert(index, child_renderer.Html);
        }

        protected virtual void _removeHtmlChild(VisualElement child, WebBaseRenderer child_renderer)
        {
            _html_element.Remove(child_renderer.Html);
        }

        protected virtual void _initRegisterChildren()
        {
            // ToArray takes a snapshot of the children before iterating. Only VisualElements get
            // renderers, each appended in logical order.
            foreach (var x_child in _visual_element.LogicalChildren.ToArray().OfType<VisualElement>())
            {
                _addChild(x_child, -1);
            }
        }

        #endregion

        #region element event handlers

        protected void UpdateElementProperties(bool should_render)
        {
            // An empty property name stands for a change of all properties, so the whole element
            // is pushed.
            _updateElementProperties(should_render, new PropertyChangedEventArgs(string.Empty));
        }

        private void ElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Changes made during a batch are skipped here; ElementBatchCommitted does one full
            // pass when the batch ends.
            if (_visual_element.Batched)
                return;

            _updateElementProperties(true, e);
        }

        private void ElementBatchCommitted(object sender, Xamarin.Forms.Internals.EventArg<VisualElement> e)
        {
            _updateElementProperties(true, new PropertyChangedEventArgs(string.Empty));
        }

        /// <summary>
        /// Hook overridden by derived renderers to copy element properties to their HTML.
        /// </summary>
        protected virtual void _elementPropertyChanged(PropertyChangedEventArgs e)
        {
        }

        private void ElementChildRemoved(object sender, ElementEventArgs e)
        {
            if (e.Element is VisualElement ve)
            {
                _removeChild(ve);
            }
        }

        private void ElementChildAdded(object sender, ElementEventArgs e)
        {
            if (e.Element is VisualElement ve)
            {
                // The index counts only VisualElement children. For example, with children [Label,
                // non-visual, Button] the Button gets index 1. If it is not found, -1 appends it.
                var index = -1;
                var i = 0;
                foreach (var x_element in _visual_element.LogicalChildren.OfType<VisualElement>())
                {
                    if (x_element == ve)
                        index = i;

                    i++;
                }

                _addChild(ve, index);
            }
        }

        protected void _addChild(VisualElement child, int index)
        {
            Log.Debug($"add child: {child.GetType().Name} {child.StyleId} at index {index} of parent  {_visual_element.GetType().Name} {_visual_element.StyleId}");

            // Reuses the child's existing renderer if it has one.
            var child_renderer = WebRegistrar.GetOrCreateRenderer(_wrapper, child);
            child_renderer._parent_renderer = this;
            // A given index must lie between 0 and the current child count, or List.Insert throws.
            if (index != -1)
            {
                _child_renderers.Insert(index, child_renderer);
            }
            else
            {
                _child_renderers.Add(child_renderer);
            }
            _addHtmlChild(_child_renderers.IndexOf(child_renderer), child, child_renderer);
            // The child's whole subtree is notified first, then z-order is adjusted, then the
            // _addedChild hook runs.
            child_renderer.SendAdded();
            EnsureZIndex();
            _addedChild(child_renderer);
        }

        protected virtual void _addedChild(WebBaseRenderer child_renderer)
        {

        }

        protected void _removeChild(VisualElement child)
        {
            Log.Debug($"remove child: {child.GetType().Name} {child.StyleId} from parent  {_visual_element.GetType().Name} {_visual_element.StyleId}");


            // Order: detach the HTML, notify the subtree, clear the parent link, drop it from the
            // list. Removing a renderer that is not in the list changes nothing.
            var child_renderer = WebRegistrar.GetOrCreateRenderer(_wrapper, child);
            _removeHtmlChild(child, child_renderer);
            child_renderer.SendRemoved();
            child_renderer._parent_renderer = null;
            _child_renderers.Remove(child_renderer);
        }

        /// <summary>
        /// Pre-order: this renderer, then each child subtree in list order.
        /// </summary>
        public void SendAdded()
        {
            _onAdded();
            foreach (var x_child_renderer in _child_renderers)
            {
                x_child_renderer.SendAdded();
            }
        }

        public void SendRemoved()
        {
            _onRemoved();
            foreach (var x_child_renderer in _child_renderers)
            {
                x_child_renderer.SendRemoved();
            }
        }

        protected virtual void _onAdded()
        {

        }

        protected virtual void _onRemoved()
        {

        }

        /// <summary>
        /// Hook run after each child is added. The default does nothing.
        /// </summary>
        protected virtual void EnsureZIndex()
        {
        }

        #endregion

        /// <summary>
        /// For example "WebPageRenderer #3: ContentPage 'main'"; StyleId may be empty.
        /// </summary>
        public override string ToString()
        {
            return $"{GetType().Name} #{_renderer_id}: {_visual_element.GetType().Name} '{_visual_element.StyleId}'";
        }

        private void ElementChildrenReordered(object sender, EventArgs e)
        {
            _ensureChildOrder();
        }

        private void _ensureChildOrder()
        {
        }

        public SizeRequest GetDesiredSizeRequest(int width, int height, bool is_width_specified, bool is_height_specified)
        {
            // Wraps the derived size as the request. The default here is a zero size.
            return new SizeRequest(_getDesiredSize(width, height, is_width_specified, is_height_specified));
        }

        protected virtual Size _getDesiredSize(int width, int height, bool is_width_specified, bool is_height_specified)
        {
            return new Size();
        }

        protected virtual (bool border_top, bool border_bottom, bool border_left, bool border_right) _getBorderLocations()
        {
            // Default: borders on all four sides.
            return (true, true, true, true);
        }

    }
}
