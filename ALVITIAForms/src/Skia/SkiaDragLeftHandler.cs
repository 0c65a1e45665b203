/*
 * Follows one left-button press from down to up and decides whether it ends as a click or as a
 * drag. The constructor offers the press to a click renderer and a drag renderer and keeps each
 * one only if it accepts. PerformMove enters drag mode once the pointer has moved far enough and a
 * drag renderer exists, and from then on it cancels the click and streams move arguments.
 * PerformStop sends drag stop after a drag, or drag cancel plus left-up for a plain click, and
 * then releases both renderers.
 */
using System;

namespace ALVITIA.Skia
{
    public sealed class SkiaDragLeftHandler
    {
        /// <summary>
        /// The empty origin makes IsRunning false, and with null renderers the constructor sends
        /// nothing.
        /// </summary>
        public static SkiaDragLeftHandler Empty => new SkiaDragLeftHandler(null, null, DrawPoint.Empty);
        public bool IsRunning => !_point_origin.IsEmpty;
        public SkiaBaseRenderer RendererClick => _renderer_click;
        public SkiaBaseRenderer RendererDrag => _renderer_drag;

        private readonly DrawPoint _point_origin;
        private SkiaBaseRenderer _renderer_click;
        private SkiaBaseRenderer _renderer_drag;
        private DrawPoint _point_previous;
        private DrawPoint _point_current;
        private DrawSize _diff_origin;
        private DrawSize _diff_previous;
        private bool _is_drag = false;

        public SkiaDragLeftHandler(SkiaBaseRenderer renderer_click, SkiaBaseRenderer renderer_drag, DrawPoint point_origin)
        {
            // A renderer that returns false from its down or drag-start call is dropped and gets
            // no further events in this gesture.
            if (renderer_click != null && !renderer_click.SendMouseLeftDown(point_origin)) { renderer_click = null; }
            if (renderer_drag != null && !renderer_drag.SendMouseDragStart(point_origin)) { renderer_drag = null; }
            _renderer_click = renderer_click;
            _renderer_drag = renderer_drag;
            _point_origin = point_origin;
            _point_previous = point_origin;
            _point_current = point_origin;
        }

        public void PerformMove(DrawPoint p)
        {
            // Uses Manhattan distance from the origin: a move from (10,10) to (13,13) is 6, which
            // is more than 5 and starts a drag; a move to (12,12) is 4 and stays a click. Without
            // a drag renderer the press stays a click at any distance.
            if ((Math.Abs(p.X - _point_origin.X) + Math.Abs(p.Y - _point_origin.Y)) > 5 && _renderer_drag != null)
            {
                _is_drag = true;
                _renderer_click?.SendMouseLeftCancel(p);
                _renderer_click = null;
            }
            // Once set, drag mode lasts for the rest of the gesture, even if the pointer moves
            // back near the origin.
            if (_is_drag)
            {
                // Previous is shifted before current is overwritten, so DiffPrevious is the delta
                // of this step alone.
                _point_previous = _point_current;
                _point_current = p;
                _diff_origin = new DrawSize(p - _point_origin);
                _diff_previous = new DrawSize(p - _point_previous);
                var args = new SkiaDragEventArgs
                {
                    PointOrigin = _point_origin,
                    PointPrevious = _point_previous,
                    PointCurrent = _point_current,
                    DiffOrigin = _diff_origin,
                    DiffPrevious = _diff_previous,
                };
                _renderer_drag?.SendMouseDragMove(args);
            }
        }

        /// <summary>
        /// Builds one last step from the release point, then chooses the ending from whether the
        /// gesture ever became a drag.
        /// </summary>
        public void PerformStop(DrawPoint p)
        {
            _point_previous = _point_current;
            _point_current = p;
            _diff_origin = new DrawSize(p - _point_origin);
            _diff_previous = new DrawSize(p - _point_previous);
            var args = new SkiaDragEventArgs
            {
                PointOrigin = _point_origin,
                PointPrevious = _point_previous,
                PointCurrent = _point_current,
                DiffOrigin = _diff_origin,
                DiffPrevious = _diff_previous,
            };
            if (_is_drag)
            {
                _renderer_drag?.SendMouseDragStop(args);
                _renderer_click?.SendMouseLeftCancel(p);
                _renderer_drag = null;
                _renderer_click = null;
            }
            else
            {
                // No drag happened, so the drag renderer only gets a cancel and the click renderer
                // gets the left-up.
                _renderer_drag?.SendMouseDragCancel(args);
                _renderer_click?.SendMouseLeftUp(p);
                _renderer_drag = null;
                _renderer_click = null;
            }
        }
    }
}
