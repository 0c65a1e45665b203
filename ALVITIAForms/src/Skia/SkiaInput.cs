/*
 * Routes pointer events on the Skia surface to renderers, using hit tests on SkiaHost. A left
 * press creates a SkiaDragLeftHandler with a click target and a drag target. That handler lives
 * until the left release or until the pointer leaves the surface. A right press creates a
 * SkiaDragRightHandler in the same way, which lives until the right release. While a left handler
 * is running, mouse moves go to it; otherwise they update the single hovered renderer. Presses
 * first unfocus focused elements that the element under the point would take focus from. Button
 * and wheel handlers end by scheduling a Skia invalidation on the host.
 */
namespace ALVITIA.Skia
{
    public sealed class SkiaInput
    {
        private readonly SkiaHost _host;
        /// <summary>
        /// The renderer that was last told it is hovered, or null when there is none;
        /// SendStillHovering and SendMouseLeave act on it.
        /// </summary>
        private SkiaBaseRenderer _current_hover_renderer;

        public SkiaHost Host => _host;

        /// <summary>
        /// Both handlers start as their Empty instances and are reset to them after each release,
        /// so no press state carries over to the next press.
        /// </summary>
        private SkiaDragLeftHandler _drag_handler_left = SkiaDragLeftHandler.Empty;
        private SkiaDragRightHandler _drag_handler_right = SkiaDragRightHandler.Empty;

        public SkiaInput(SkiaHost host)
        {
            _host = host;
        }

        /// <summary>
        /// Returns true only if a running left handler was stopped at p. The handler is reset to
        /// Empty in every case.
        /// </summary>
        public bool SendMouseLeftUp(DrawPoint p)
        {
            var result = false;

            if (_drag_handler_left.IsRunning)
            {
                _drag_handler_left.PerformStop(p);
                result = true;
            }

            _drag_handler_left = SkiaDragLeftHandler.Empty;

            _host.SendScheduleSkiaInvalidation();
            return result;
        }

        public bool SendMouseLeftDown(DrawPoint p)
        {
            // Determine which renderers to unfocus (element under p doesn't really matter)
            if (_host.FindFocusedElements(out var focused_elements))
            {
                // The same FOCUS_GET hit test is repeated for each focused element. An element is
                // unfocused only if the hit target is a different renderer, the target would grab
                // focus from it, and the element would give focus to the target.
                foreach (var focused_element in focused_elements)
                {
                    if (_host.DoHitTest(new HitTestPurpose(HitTestPurposeKind.FOCUS_GET), p, out SkiaBaseRenderer left_target))
                    {
                        if (focused_element != left_target && left_target.WouldGrabFocusFrom(focused_element) && focused_element.WouldGiveFocusTo(left_target))
                        {
                            Log.Debug($"unfocus {focused_element} because {left_target} would get focus now");

                            focused_element.SendUnfocus();
                        }
                    }
                }
            }

            // The code below reads SingleResults[0] as the click target and SingleResults[1] as
            // the drag target, in the order the two kinds are listed here.
            var hit_test_purpose = new HitTestPurpose(
                HitTestPurposeOperator.OR,
                HitTestPurposeKind.BUTTON_LEFT_CLICK,
                HitTestPurposeKind.BUTTON_LEFT_DRAG);

            // Determine which renderer(s) to notify
            if (_host.DoHitTest(hit_test_purpose, p, out HitTestResult result))
            {
                var left_click_target = result.SingleResults[0].Renderer;
                var left_drag_target = result.SingleResults[1].Renderer;

                _drag_handler_left = new SkiaDragLeftHandler(left_click_target, left_drag_target, p);

                _host.SendScheduleSkiaInvalidation();
                // A hit with neither a click target nor a drag target still installs the handler,
                // but returns false.
                return (_drag_handler_left.RendererClick != null || _drag_handler_left.RendererDrag != null);
            }
            else
            {
                // A press on empty space asks the host to give focus to the canvas and reports
                // that the event was not handled.
                _host.GiveFocusToCanvas = true;
                _host.SendScheduleSkiaInvalidation();
                return false;
            }
        }

        public bool SendMouseRightUp(DrawPoint p)
        {
            var result = false;

            if (_drag_handler_right.IsRunning)
            {
                _drag_handler_right.PerformStop(p);
                result = true;
            }

            _drag_handler_right = SkiaDragRightHandler.Empty;

            _host.SendScheduleSkiaInvalidation();
            return result;
        }

        /// <summary>
        /// Differs from the left press: only one focused element is checked, and WouldGiveFocusTo
        /// is not consulted.
        /// </summary>
        public bool SendMouseRightDown(DrawPoint p)
        {
            // Determine which renderer to unfocus (element under p doesn't really matter)
            if (_host.FindFocusedElement(out var focused_element))
            {
                if (_host.DoHitTest(new HitTestPurpose(HitTestPurposeKind.FOCUS_GET), p, out SkiaBaseRenderer left_target))
                {
                    if (focused_element != left_target && left_target.WouldGrabFocusFrom(focused_element))
                    {
                        Log.Debug($"unfocus {focused_element} because {left_target} would get focus now");

                        focused_element.SendUnfocus();
                    }
                }
            }

            var hit_test_purpose = new HitTestPurpose(
                HitTestPurposeOperator.OR,
                HitTestPurposeKind.BUTTON_RIGHT_CLICK);

            // Determine which renderer(s) to notify
            if (_host.DoHitTest(hit_test_purpose, p, out HitTestResult result))
            {
                var right_click_target = result.SingleResults[0].Renderer;

                _drag_handler_right = new SkiaDragRightHandler(right_click_target, p);
            }
            else
            {
                _host.GiveFocusToCanvas = true;
            }

            _host.SendScheduleSkiaInvalidation();
            // Returns true whether or not any renderer was hit.
            return true;
        }

        public void SendMouseMove(DrawPoint p)
        {
            // During a left drag, hover state is not updated, so the renderer that was hovered at
            // the press keeps its hover state.
            if (_drag_handler_left.IsRunning)
            {
                _drag_handler_left.PerformMove(p);
            }
            else
            {
                var old_hover = _current_hover_renderer;
                _host.DoHitTest(new HitTestPurpose(HitTestPurposeKind.HOVER), p, out SkiaBaseRenderer new_hover);

                // The old renderer is told false only when the hovered renderer changes. A
                // renderer that stays under the pointer gets SendHoverState(p, true) again on
                // every move.
                if (old_hover != null && old_hover != new_hover)
                {
                    old_hover.SendHoverState(p, false);
                    _current_hover_renderer = null;
                }
                if (new_hover != null)
                {
                    new_hover.SendHoverState(p, true);
                    _current_hover_renderer = new_hover;
                }
            }
        }

        public void SendStillHovering()
        {
            // No new hit test is made here; the renderer that was hovered last is notified again.
            var current_hover = _current_hover_renderer;
            current_hover?.SendStillHovering();
        }

        public bool SendMouseWheel(DrawPoint p, int delta)
        {
            var result = false;
            // Returns the target's own answer. On a miss the canvas is asked to take focus and the
            // method returns false.
            if (_host.DoHitTest(new HitTestPurpose(HitTestPurposeKind.WHEEL), p, out SkiaBaseRenderer target))
            {
                result = target.SendMouseWheel(p, delta);
            }
            else
            {
                _host.GiveFocusToCanvas = true;
            }

            _host.SendScheduleSkiaInvalidation();
            return result;
        }

        public void SendMouseEnter(DrawPoint p)
        {
            if (_host.DoHitTest(new HitTestPurpose(HitTestPurposeKind.HOVER), p, out SkiaBaseRenderer renderer))
            {
                renderer.SendHoverState(p, true);
            }

            // The out value is stored whether or not the hit test reports a hit.
            _current_hover_renderer = renderer;
        }

        public void SendMouseLeave(DrawPoint p)
        {
            var current_hover = _current_hover_renderer;
            if (current_hover != null)
            {
                current_hover.SendHoverState(p, false);
            }

            _current_hover_renderer = null;
            // Leaving the surface cancels any running left press and resets the handler: a drag
            // is cancelled and a press that is no drag does not become a click.
            if (_drag_handler_left.IsRunning)
            {
                _drag_handler_left.RendererDrag?.SendMouseDragCancel(new SkiaDragEventArgs { PointCurrent = p });
                _drag_handler_left.RendererClick?.SendMouseLeftCancel(p);
            }
            _drag_handler_left = SkiaDragLeftHandler.Empty;
        }
    }
}
