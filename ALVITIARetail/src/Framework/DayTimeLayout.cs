/*
 * Builds a weekly grid of half-hour cells with weekday and hour header labels, fits them into
 * whatever rectangle it is given, and lets a drag toggle cells. The constructor creates all
 * children once. _layoutChildren then recomputes the geometry from RangeStart, RangeStop and the
 * width-versus-height orientation, and hides cells outside the range with a zero rectangle. The
 * touch commands drive a PanHandler that lives from touch start to touch stop and maps each point
 * to the nearest cell through ResolvePosition. Load passes one DayTimeData to every cell.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace ALVITIA.Framework
{
    public class DayTimeLayout : Layout<View>
    {
        private readonly ALVITIA.Forms.IWindowContext _window_context;

        /// <summary>
        /// By default the range covers the whole hour list; layout shows half-hours from
        /// RangeStart's first half through RangeStop's second half.
        /// </summary>
        private Fullhour _rangeStart = Fullhour.All.FirstOrDefault();
        private Fullhour _rangeStop = Fullhour.All.LastOrDefault();

        /// <summary>
        /// Holds one box per weekday and half-hour pair, so each cell can be found directly;
        /// ResolvePosition scans the values instead.
        /// </summary>
        private readonly Dictionary<(Weekday weekday, Halfhour halfhour), DayTimeBox> boxes = new Dictionary<(Weekday weekday, Halfhour halfhour), DayTimeBox>();
        private readonly Dictionary<Weekday, Label> labels_weekday = new Dictionary<Weekday, Label>();
        /// <summary>
        /// Only even half-hours get a label, so this holds one entry per full hour.
        /// </summary>
        private readonly Dictionary<Halfhour, Label> labels_halfhour = new Dictionary<Halfhour, Label>();
        private DayTimeData data;

        public DayTimeLayout(ALVITIA.Forms.IWindowContext window_context)
        {
            _window_context = window_context;
            // A failure is logged and swallowed, so the layout can end up holding only some of its
            // children.
            try
            {
                foreach (var weekday in Weekday.All)
                    foreach (var halfhour in Halfhour.All)
                    {
                        // Boxes are input-transparent only on Android.
                        var box = new DayTimeBox(weekday, halfhour) { InputTransparent = global::Platform.Is(global::OperatingSystem.Android) };
                        boxes[(weekday, halfhour)] = box;
                        Children.Add(box);
                    }
                foreach (var weekday in Weekday.All)
                {
                    var label = new Label { Text = weekday.TitleShort, HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center };
                    labels_weekday[weekday] = label;
                    Children.Add(label);
                }
                foreach (var halfhour in Halfhour.All)
                {
                    // An even value starts a full hour; this label later spans two box slots.
                    if (halfhour.Value % 2 == 0)
                    {
                        var label = new Label { Text = halfhour.FullHour.FormatLocal(_window_context.Wrapper, is_24_hours: false), HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center };
                        labels_halfhour[halfhour] = label;
                        Children.Add(label);
                    }
                }

                // Touch points arrive through attached gesture properties, which start, feed and
                // end the PanHandler below.
                SetValue(GestureProperties.TouchStartedProperty, new Command<Point>(p => TouchStarted(p)));
                SetValue(GestureProperties.TouchMovedProperty, new Command<Point>(p => TouchMoved(p)));
                SetValue(GestureProperties.TouchStoppedProperty, new Command<Point>(p => TouchStopped(p)));
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }

        public Fullhour RangeStart
        {
            get => _rangeStart;
            set
            {
                _rangeStart = value;
                // Without a parent there is no layout pass to redo, so the new range takes effect
                // on the next layout.
                if ((Parent) != null)
                    this.InvalidateLayout();
            }
        }

        public Fullhour RangeStop
        {
            get => _rangeStop;
            set
            {
                _rangeStop = value;
                if ((Parent) != null)
                    this.InvalidateLayout();
            }
        }

        private void TouchStarted(Point p)
        {
            (DayTimeBox? box, Weekday weekday, Halfhour halfhour) = ResolvePosition((p.X, p.Y));
            // A new handler replaces any earlier one, and its constructor already toggles the box
            // under the start point; box is non-null whenever any box exists, because
            // ResolvePosition always picks the nearest one.
            if (box != null)
                pan_handler = new PanHandler(this, (box, box.Weekday, box.Halfhour), (p.X, p.Y));
        }

        private void TouchMoved(Point p)
        {
            if (pan_handler != null)
                pan_handler.SendUpdate((p.X, p.Y));
        }

        private void TouchStopped(Point p)
        {
            if (pan_handler != null)
            {
                pan_handler.SendCompleted();
                // Clearing the handler ends the gesture, so moves are ignored until the next touch
                // start.
                pan_handler = null;
            }
        }

        public void Load(DayTimeData data)
        {
            this.data = data;
            foreach (var box in boxes.Values)
                box.Load(data);
        }

        /// <summary>
        /// Exceptions are logged here rather than thrown out of the layout pass.
        /// </summary>
        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            try
            {
                _layoutChildren(x, y, width, height);
            }
            catch (Exception ex)
            {
                Log.Fatal(ex);
            }
        }

        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
        {
            // Always asks for 100 by 100 whatever the constraints, so the real size comes from
            // what the parent allocates.
            return new SizeRequest(new Size(100, 100));
        }

        private (double w, double h) size_base = (0, 0);
        private DayTimeOrientation orientation;
        private (double x, double y) size_header;
        private (double w, double h) size_boxes;
        private (double x, double y) position_base;
        private (double w, double h) size_box;
        private (double x, double y) position_boxes;
        private (double x, double y) padding_box;

        private void _layoutChildren(double x, double y, double width, double height)
        {
            // If the area is wider than tall, hours run along x and weekdays down y; otherwise
            // hours run down and weekdays across.
            orientation = (width - x > height - y) ? DayTimeOrientation.HorizontalHours : DayTimeOrientation.VerticalHours;
            position_base = (x, y);
            size_base = (width, height);
            // x is the width of the left header column and y is the height of the top header row.
            size_header = orientation == DayTimeOrientation.VerticalHours ? (50, 30) : (80, 40);
            position_boxes = (x + size_header.x, y + size_header.y);
            size_boxes = (width - size_header.x, height - size_header.y);
            // Example: if the first half of RangeStart is 16 and the second half of RangeStop is
            // 35, then hh_count is 20; at height 430 in the vertical layout, 400 is left under the
            // header, so each slot is 20 high.
            var (hh1, hh2, hh_count) = (_rangeStart.FirstHalf.Value, _rangeStop.SecondHalf.Value, (_rangeStop.SecondHalf.Value - _rangeStart.FirstHalf.Value) + 1);
            // The weekday axis is split into 7 equal slots and the hour axis into hh_count slots.
            size_box = orientation == DayTimeOrientation.VerticalHours ? (size_boxes.w / 7, size_boxes.h / hh_count) : (size_boxes.w / hh_count, size_boxes.h / 7);
            padding_box = (1, 1);
            foreach (var box in boxes.Values)
            {
                // Cells outside the range are collapsed to Rectangle.Zero rather than removed, so
                // they stay children and can reappear when the range changes.
                if (box.Halfhour.Value < hh1 || box.Halfhour.Value > hh2)
                {
                    box.Layout(Rectangle.Zero);
                    continue;
                }
                var hh = box.Halfhour.Value - hh1;
                Rectangle r;
                switch (orientation)
                {
                    default:
                        // This default branch is HorizontalHours. Each rectangle is its slot inset
                        // by padding_box on every side, which leaves a 2-unit gap between
                        // neighbours.
                        r = new Rectangle(position_boxes.x + (size_box.w * hh) + padding_box.x, position_boxes.y + (size_box.h * box.Weekday.Value) + padding_box.y, (size_box.w - padding_box.x * 2), (size_box.h - padding_box.y * 2));
                        // An odd half-hour moves 1 unit back toward the even half-hour before it,
                        // which narrows the gap inside one hour.
                        if (box.Halfhour.Value % 2 == 1)
                            r.Left -= 1;
                        break;
                    case DayTimeOrientation.VerticalHours:
                        r = new Rectangle(position_boxes.x + (size_box.w * box.Weekday.Value) + padding_box.x, position_boxes.y + (size_box.h * hh) + padding_box.y, (size_box.w - padding_box.x * 2), (size_box.h - padding_box.y * 2));
                        if (box.Halfhour.Value % 2 == 1)
                            r.Top -= 1;
                        break;
                }
                Log.Debug($"layout box: {box.Weekday}:{box.Halfhour} => ({r})");
                // Update is called before Layout on every pass, including for cells whose position
                // has not changed.
                box.Update();
                box.Layout(r);
            }
            // Weekday labels are never range-filtered; they sit in the header row or column,
            // aligned with their weekday slot.
            foreach (var (wkd, label) in labels_weekday)
            {
                Rectangle r;
                switch (orientation)
                {
                    case DayTimeOrientation.VerticalHours:
                        r = new Rectangle(position_boxes.x + (size_box.w * wkd.Value) + padding_box.x, position_base.y + padding_box.y, (size_box.w - padding_box.x * 2), (size_header.y - padding_box.y * 2));
                        break;
                    default:
                        r = new Rectangle(position_base.x + padding_box.x, position_boxes.y + (size_box.h * wkd.Value) + padding_box.y, (size_header.x - padding_box.x * 2), (size_box.h - padding_box.y * 2));
                        break;
                }
                Log.Debug($"layout label: weekday={wkd} => ({r})");
                label.Layout(r);
            }
            foreach (var (hht, label) in labels_halfhour)
            {
                // Hour labels use the same range filter as the boxes, so a hidden hour also loses
                // its label.
                if (hht.Value < hh1 || hht.Value > hh2)
                {
                    label.Layout(Rectangle.Zero);
                    continue;
                }
                var hh = hht.Value - hh1;
                Rectangle r;
                switch (orientation)
                {
                    default:
                        // An hour label spans two slots, both halves of its hour, and is
                        // start-aligned so the text sits at the leading edge of the hour.
                        r = new Rectangle(position_boxes.x + (size_box.w * hh) + padding_box.x, position_base.y + padding_box.y, (size_box.w * 2) - padding_box.x * 2, (size_header.y - padding_box.y * 2));
                        label.HorizontalTextAlignment = TextAlignment.Start;
                        label.VerticalTextAlignment = TextAlignment.Center;
                        break;
                    case DayTimeOrientation.VerticalHours:
                        r = new Rectangle(position_base.x + padding_box.x, position_boxes.y + (size_box.h * hh) + padding_box.y, (size_header.x - padding_box.x * 2), (size_box.h * 2) - padding_box.y * 2);
                        label.HorizontalTextAlignment = TextAlignment.Center;
                        label.VerticalTextAlignment = TextAlignment.Start;
                        break;
                }
                Log.Debug($"layout label: halfhour={hht} => ({r})");
                label.Layout(r);
            }
        }

        /// <summary>
        /// Tracks one drag gesture: it toggles each box the finger passes over at most once, and
        /// fills in points between touch samples so that quick moves do not skip cells.
        /// </summary>
        public class PanHandler
        {
            private readonly DayTimeLayout parent;
            /// <summary>
            /// The set keeps a box from being toggled more than once when the path crosses it
            /// again.
            /// </summary>
            private readonly HashSet<DayTimeBox> handledBoxes = new HashSet<DayTimeBox>();
            private (double x, double y) posLast = (0, 0);
            private (DayTimeBox? box, Weekday weekday, Halfhour halfhour) start;

            public PanHandler(DayTimeLayout parent, (DayTimeBox?, Weekday weekday, Halfhour halfhour) start, (double x, double y) pos)
            {
                this.parent = parent;
                this.start = start;
                _updatePath(pos);
            }

            internal void SendCompleted()
            {
            }

            internal void SendUpdate((double x, double y) pos)
            {
                _updatePath(pos);
            }

            private void _updatePath((double x, double y) pos)
            {
                // Filling in runs only when both stored coordinates are nonzero; since posLast
                // starts at (0, 0), the first call toggles only the touched point. Example: moving
                // from (10,10) to (13,14) gives m = 5, so points at steps of 1 unit, (10.6,10.8)
                // through (12.4,13.2), are resolved before the end point.
                if (posLast.x != 0 && posLast.y != 0)
                {
                    var (x, y) = (pos.x - posLast.x, pos.y - posLast.y);
                    var m = Math.Sqrt(Math.Pow(x, 2) + Math.Pow(y, 2));
                    for (double i = 1; i < m; i++)
                        _update((posLast.x + x * i / m, posLast.y + y * i / m));
                }

                _update(pos);

                // Storing the point here makes the next move fill in from this point onward.
                posLast = pos;
            }

            private void _update((double x, double y) pos)
            {
                (DayTimeBox? box, Weekday weekday, Halfhour halfhour) = parent.ResolvePosition((pos.x, pos.y));
                if (box != null)
                {
                    // Only the first visit in a gesture toggles a box; later passes over it do
                    // nothing.
                    if (!handledBoxes.Contains(box))
                        box.SendToggle();
                    handledBoxes.Add(box);
                }
            }
        }

        /// <summary>
        /// Compares the click point with the Center of every box by straight-line distance and
        /// keeps the nearest one; it returns nulls and defaults only when there are no boxes.
        /// </summary>
        internal (DayTimeBox? box, Weekday weekday, Halfhour halfhour) ResolvePosition((double, double) pos)
        {
            Point p = new Point(pos.Item1, pos.Item2);
            (double dist, DayTimeBox? box) closest = (double.MaxValue, null);
            foreach (var b in boxes.Values)
            {
                var dist = b.Center.Value.Distance(p);
                if (closest.box == null || closest.dist > dist)
                    closest = (dist, b);
            }
            if (closest.box != null)
                return (closest.box, closest.box.Weekday, closest.box.Halfhour);
            else
                return (null, default, default);
        }

        /// <summary>
        /// This field is non-null only between TouchStarted and TouchStopped.
        /// </summary>
        private PanHandler? pan_handler;
    }
}
