/*
 * Follows one right-button press and decides between a right click and a drag. It uses the same
 * 5-unit Manhattan threshold as the left handler, but it has no drag renderer. Moving past the
 * threshold only cancels the click. PerformStop sends right-up only if the pointer never went past
 * the threshold.
 */
using System;

namespace ALVITIA.Skia
{
    public sealed class SkiaDragRightHandler
    {
        public static SkiaDragRightHandler Empty => new SkiaDragRightHandler(null, DrawPoint.Empty);
        public bool IsRunning => !_point_origin.IsEmpty;
        public SkiaBaseRenderer RendererClick => _renderer_click;

        private readonly DrawPoint _point_origin;
        private SkiaBaseRenderer _renderer_click;
        private DrawPoint _point_previous;
        private DrawPoint _point_current;
        private DrawSize _diff_origin;
        private DrawSize _diff_previous;
        private bool _is_drag = false;

        public SkiaDragRightHandler(SkiaBaseRenderer renderer_click, DrawPoint point_origin)
        {
            // A renderer that refuses the right-down is dropped and gets no up or cancel later.
            if (renderer_click != null && !renderer_click.SendMouseRightDown(point_origin)) { renderer_click = null; }
            _renderer_click = renderer_click;
            _point_origin = point_origin;
            _point_previous = point_origin;
            _point_current = point_origin;
        }

        public void PerformMove(DrawPoint p)
        {
            // Unlike the left handler, the threshold applies even with no renderer. For example, a
            // move from (0,0) to (4,2) is 6 and counts as a drag.
            if ((Math.Abs(p.X - _point_origin.X) + Math.Abs(p.Y - _point_origin.Y)) > 5)
            {
                _is_drag = true;
                _renderer_click?.SendMouseRightCancel(p);
                _renderer_click = null;
            }
            if (_is_drag)
            {
                _point_previous = _point_current;
                _point_current = p;
                _diff_origin = new DrawSize(p - _point_origin);
                _diff_previous = new DrawSize(p - _point_previous);
            }
        }

        public void PerformStop(DrawPoint p)
        {
            _point_previous = _point_current;
            _point_current = p;
            _diff_origin = new DrawSize(p - _point_origin);
            _diff_previous = new DrawSize(p - _point_previous);
            // A press that became a drag ends in a cancel instead of a right-up, so no right click
            // is delivered.
            if (_is_drag)
            {
                _renderer_click?.SendMouseRightCancel(p);
                _renderer_click = null;
            }
            else
            {
                _renderer_click?.SendMouseRightUp(p);
                _renderer_click = null;
            }
        }
    }
}
