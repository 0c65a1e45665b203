/*
 * Hosts a tree of Skia renderers inside a Xamarin.Forms layout and is the entry point for
 * painting, hit testing and keyboard input. The constructor builds the platform and the input
 * handler, attaches the platform to the root model, makes sure the root has a registered renderer,
 * and then fetches it. SendPaintSurface clears the surface, lays out the root again only when the
 * surface size changes, draws, and overlays statistics text. Key-down events go first to debug
 * shortcuts, then to the focused renderer, then to Tab focus cycling. Every key and text call then
 * raises ScheduleSkiaInvalidation so the owner can redraw.
 */
using ALVITIA.Skia.Text;
using System.Collections.Generic;
using System.IO;
using Xamarin.Forms;
using System.Linq;
using ALVITIA.Standard;
using ALVITIA.Forms.Properties;
using ALVITIA.Skia.Managed;
using System.Collections.Immutable;

namespace ALVITIA.Skia
{
    public sealed class SkiaHost : Layout<View>
    {
        public SkiaPlatform SkiaPlatform => _platform;
        public SkiaInput InputHandler => _input_handler;

        private readonly Wrapper _wrapper;
        private readonly IElementModel _root_element;
        private readonly SkiaBaseRenderer _root_renderer;
        private readonly SkiaPlatform _platform;
        private readonly SkiaInput _input_handler;
        private readonly SimplifiedTextRendering _text_rendering_debug;
        /// <summary>
        /// Starts as the default empty rectangle, so the first paint of any non-empty surface
        /// triggers a layout.
        /// </summary>
        private Rectangle _previous_rect;

        public SkiaHost(Wrapper wrapper, IElementModel root_element)
        {
            _wrapper = wrapper;
            _root_element = root_element;
            _platform = new SkiaPlatform(wrapper, this);
            _input_handler = new SkiaInput(this);
            // The platform is set on the model before its renderer is ensured, so the model
            // already carries it when registration runs.
            _root_element.Platform = _platform;
            SkiaRegistrar.EnsureRendererExists(wrapper, _platform, root_element);
            // Fetched only after EnsureRendererExists has registered the root renderer.
            _root_renderer = SkiaRegistrar.GetRenderer(root_element);
            _text_rendering_debug = new SimplifiedTextRendering(TextPaint.GetDebugTextPaint(wrapper));
        }

        /// <summary>
        /// Left empty because the root model is laid out from SendPaintSurface, using the pixel
        /// size of the surface.
        /// </summary>
        protected override void LayoutChildren(double x, double y, double width, double height)
        {
        }

        public void SendPaintSurface(SkiaPaintEventArgs e)
        {
            // Hover state is refreshed on every frame before drawing.
            _input_handler.SendStillHovering();
            e.Surface.Canvas.Clear(DrawColors.White);
            // The timed span covers layout, the main draw and the deferred draw, but not the
            // statistics overlay drawn afterwards.
            var entry = _platform.SkiaStats.RenderingSkia.BeginTick();
            var rect = new DrawRectI(0, 0, e.Info.DrawWidth, e.Info.DrawHeight);
            var inner_rect = new Rectangle(0, 0, e.Info.DrawWidth, e.Info.DrawHeight);
            // Both rectangles sit at the origin, so only a change of surface size triggers a
            // layout. Repeated paints at the same size skip it.
            if (_previous_rect != inner_rect)
            {
                _root_element.Layout(inner_rect);
                _previous_rect = inner_rect;
            }
            _root_renderer.SendDraw(e.Surface.Canvas, e.Info, (DrawRect)rect);
            // Deferred drawing runs after the whole tree has drawn, so its output is painted over
            // the regular content.
            _root_renderer.SendDeferredDraw();
            entry.EndTick();
            var debug_lines = _platform.SkiaStats.GetAsLines();
            for (int i = 0; i < debug_lines.Length; ++i)
            {
                e.Surface.Canvas.DrawText(debug_lines[i], new DrawPoint(rect.Width - 250, 10 + (i * 10)), new DrawSize(200, 10), TextPaint.GetDebugTextPaint(_wrapper), LineBreakMode.TailTruncation, TextAlignment.Start);
            }
        }

        private void _printTree()
        {
            var tree = new System.Collections.Generic.List<string>();
            _buildTree(tree, _root_renderer);
            Log.Debug(string.Join("\n", tree));
        }

        /// <summary>
        /// Adds one line per renderer, indented four spaces per depth level, with type, style id,
        /// last drawn bounds and renderer type. For a View it adds two more lines listing its
        /// scoped visibility and scoped enabled values, then recurses into the child renderers.
        /// </summary>
        private static void _buildTree(List<string> tree, SkiaBaseRenderer renderer, int depth = 0)
        {
            var bounds = renderer.BoundsPreviousDraw;
            tree.Add(string.Join("", Enumerable.Repeat("    ", depth)) + string.Format("{0}: {1} ({2},{3},{4},{5}) ({6})", renderer.Model.Element.GetType().Name, renderer.Model.StyleId, bounds.Left, bounds.Top, bounds.Width, bounds.Height, renderer.GetType()));
            if (renderer.Model.Element is View view)
            {
                tree.Add(string.Join("", Enumerable.Repeat("    ", depth + 1)) + "read:  " + ViewProperties.GetIsVisibleScoped(view)?.Select(tup => tup.Key + " = " + tup.Value)?.Join(", "));
                tree.Add(string.Join("", Enumerable.Repeat("    ", depth + 1)) + "write: " + ViewProperties.GetIsEnabledScoped(view)?.Select(tup => tup.Key + " = " + tup.Value)?.Join(", "));
            }
            foreach (var child_renderer in renderer.ChildRenderersForDebug)
            {
                _buildTree(tree, child_renderer, depth + 1);
            }
        }

        public bool DoHitTest(IHitTestPurpose purposes, DrawPoint p, out SkiaBaseRenderer result)
        {
            // Runs the full hit test and keeps only the renderer that was found.
            this.DoHitTest(purposes, p, out HitTestResult r);
            result = r.Renderer;
            return result != null;
        }

        public bool DoHitTest(IHitTestPurpose purposes, DrawPoint p, out HitTestResult result)
        {
            // A new result is created on each call and filled by the root renderer, starting at
            // depth 0.
            result = new HitTestResult(purposes);
            if (_root_renderer is null)
            {
                System.Console.WriteLine("_root_renderer = null");
            }
            _root_renderer.DoHitTest(purposes, p, result, 0);
            if (SkiaPlatform.IS_DEBUG)
            {
                Log.Debug($"hit test result: {purposes}, {p} => {result.Renderer} {result.Depth} {result.Renderer?.Model} {result.Renderer?.Model.StyleId}");
            }
            return result.Renderer != null;
        }

        public bool SendKeyDown(SkiaKey key)
        {
            Log.Information("key down: " + key);
            // The handled flag ensures that at most one debug action runs and that a consumed key
            // never reaches the focused element.
            bool handled = false;
            // Keys F7 to F9 and K, and Tab while debugging, are consumed by debug actions before
            // the focused element sees them.
            if (!handled && key == SkiaKey.F7)
            {
                SkiaPlatform.IS_DEBUG = !SkiaPlatform.IS_DEBUG;
                handled = true;
            }
            if (!handled && key == SkiaKey.F8)
            {
                SkiaPlatform.IS_DIAGNOSTIC = !SkiaPlatform.IS_DIAGNOSTIC;
                handled = true;
            }
            if (!handled && (key == SkiaKey.F9 || key == SkiaKey.K))
            {
                // print debug rendering tree
                _printTree();
                handled = true;
            }
            // While debugging, Tab turns canvas logging on and writes the collected logs to
            // canvas.log in the external app directory. It is consumed here, so focus cycling does
            // not happen.
            if (!handled && SkiaPlatform.IS_DEBUG && key == SkiaKey.Tab)
            {
                if (!ManagedCanvas.LogsEnabled) { ManagedCanvas.LogsEnabled = true; }
                var logs = ManagedCanvas.GetLogsStatic();
                Log.Debug("\n" + string.Join("\n", logs) + "\n");
                File.WriteAllText(Path.Combine(_wrapper.Get<IStoragePathService>().GetExternalAppDirectory(), "canvas.log"), string.Join("\n", logs));
                handled = true;
            }
            if (!handled)
            {
                var focused_element = _root_renderer.FindFocusedElement();
                if (focused_element != null)
                {
                    handled = focused_element.SendKeyDown(key);
                }
            }
            // Tab moves focus only when no debug action and no focused element has handled it.
            if (!handled && key == SkiaKey.Tab)
            {
                handled = _root_renderer.FocusOtherFocusableInputElement(1);
            }
            // A redraw is scheduled even when the key was not handled.
            SendScheduleSkiaInvalidation();
            Log.Information($"handled key {key} => {handled}");
            return handled;
        }

        public bool SendKeyUp(SkiaKey key)
        {
            Log.Information("key up: " + key);
            bool handled = false;
            var focused_element = _root_renderer.FindFocusedElement();
            if (focused_element != null)
            {
                handled = focused_element.SendKeyUp(key);
            }
            SendScheduleSkiaInvalidation();
            return handled;
        }

        public bool SendTextInput(string text)
        {
            Log.Information("text: " + text);
            bool handled = false;
            var focused_element = _root_renderer.FindFocusedElement();
            if (focused_element != null)
            {
                handled = focused_element.SendTextInput(text);
            }
            SendScheduleSkiaInvalidation();
            return handled;
        }

        public bool FindFocusedElement(out SkiaBaseRenderer focused_renderer)
        {
            focused_renderer = _root_renderer.FindFocusedElement();
            return focused_renderer != null;
        }

        /// <summary>
        /// Returns false when the renderer tree reports an empty list. The list itself is still
        /// handed back.
        /// </summary>
        public bool FindFocusedElements(out List<SkiaBaseRenderer> focused_renderers)
        {
            focused_renderers = _root_renderer.FindFocusedElements();
            return focused_renderers.Count != 0;
        }

        /// <summary>
        /// Raised by SendScheduleSkiaInvalidation after each key and text event.
        /// </summary>
        public System.EventHandler ScheduleSkiaInvalidation;

        public void SendScheduleSkiaInvalidation()
        {
            this.ScheduleSkiaInvalidation?.Invoke(this, System.EventArgs.Empty);
        }

        public int CountFocusStealingElements;
        public bool GiveFocusToCanvas;
    }
}
