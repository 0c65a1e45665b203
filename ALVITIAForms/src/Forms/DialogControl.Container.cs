/*
 * Shows one dialog over the window. A DialogContainerLayout holds an optional DialogToolbar and
 * the dialog itself, and four half-transparent black BoxViews around it dim the rest of the area.
 * LayoutChildren sizes the dialog from its measured request plus the inner layout's extra space.
 * It clamps that size to the area left after DialogMargin, positions it by the DialogPlacement
 * flags, and stretches the four shades over the uncovered strips. Tapping any shade closes the
 * dialog only when CloseByTappingOutside is set. After Dispose, LayoutChildren returns at once and
 * taps are ignored.
 */
using Xamarin.Forms.Shapes;
using System;
using System.Linq;
using Xamarin.Forms;
using Rectangle = Xamarin.Forms.Rectangle;

#pragma warning disable 0168
#pragma warning disable 0414
#pragma warning disable 0219

namespace ALVITIA.Forms {
    public sealed class DialogContainer : Layout<View>, IDisposable {

        public BoxView BackgroundViewLeft { get; set; }
        public BoxView BackgroundViewRight { get; set; }
        public BoxView BackgroundViewTop { get; set; }
        public BoxView BackgroundViewBottom { get; set; }

        private readonly DialogContainerLayout _layout;
        private readonly DialogToolbar _toolbar;

        private DialogControl _dialog;

        public DialogControl GetDialog () {
            return _dialog;
        }

        public DialogContainer (IWindowContext window_context, DialogControl dialog) {
            _dialog = dialog;

            // The toolbar exists only when the dialog asks for one, and it takes the dialog's
            // title at construction.
            if (dialog.HasDialogToolbar ()) {
                _toolbar = new DialogToolbar (window_context, dialog.Title);
            }
            _layout = new DialogContainerLayout (window_context);

            // The toolbar is added before the dialog, so it comes first inside the inner layout.
            if (_toolbar is object) {
                _layout.Children.Add (_toolbar);
            }
            _layout.Children.Add (dialog);

            // The outer margin comes from DialogContainerMargin; DialogMargin is a second inset
            // applied inside LayoutChildren.
            Margin = dialog.DialogContainerMargin;

            BackgroundViewLeft = new BoxView () { Color = Color.FromRgba (0, 0, 0, 0.5) };
            BackgroundViewLeft.GestureRecognizers.Add (new TapGestureRecognizer () { Command = new Command (() => _handleTapOutsideOfDialog ()) });
            BackgroundViewRight = new BoxView () { Color = Color.FromRgba (0, 0, 0, 0.5) };
            BackgroundViewRight.GestureRecognizers.Add (new TapGestureRecognizer () { Command = new Command (() => _handleTapOutsideOfDialog ()) });
            BackgroundViewTop = new BoxView () { Color = Color.FromRgba (0, 0, 0, 0.5) };
            BackgroundViewTop.GestureRecognizers.Add (new TapGestureRecognizer () { Command = new Command (() => _handleTapOutsideOfDialog ()) });
            BackgroundViewBottom = new BoxView () { Color = Color.FromRgba (0, 0, 0, 0.5) };
            BackgroundViewBottom.GestureRecognizers.Add (new TapGestureRecognizer () { Command = new Command (() => _handleTapOutsideOfDialog ()) });

            // The shades are added before _layout, so the dialog is drawn above them.
            Children.Add (BackgroundViewLeft);
            Children.Add (BackgroundViewTop);
            Children.Add (BackgroundViewRight);
            Children.Add (BackgroundViewBottom);

            Children.Add (_layout);
        }

        /// <summary>
        /// Null-conditional access keeps taps harmless after Dispose has cleared _dialog.
        /// </summary>
        private void _handleTapOutsideOfDialog () {
            if (_dialog?.CloseByTappingOutside ?? false) {
                _dialog?.CloseDialog ();
            }
        }

        protected override void OnSizeAllocated (double width, double height) {
            base.OnSizeAllocated (width, height);
        }

        protected override void LayoutChildren (double x, double y, double width, double height) {
            if (_dialog is null)
                return;

            // While the inner layout is hidden, nothing is repositioned and the shades keep their
            // previous rectangles.
            if (_layout.IsVisible) {
                // first create a layout rectangle for our dialog
                var m = _dialog.DialogMargin;
                var w = width - m.Left - m.Right;
                var h = height - m.Top - m.Bottom;
                var m_sz = _dialog.GetMeasuredSize (w, h);
                var additional_space = _layout.GetAdditionalSpaceRequirements ();
                Log.Debug ("dialog MeasuredSize: min={0}, req={1}", m_sz.Minimum, m_sz.Request);
                // Example: width 400, height 800 and margins of 10 give w 380 and h 780. A request
                // of 300x200 plus extra space of 0x40 gives dw 300 and dh 240. With no placement
                // flags the dialog is centered, so fx is 40 and fy is 270, and it lands at x+50,
                // y+280 with size 300x240.
                var dw = Math.Min (w, m_sz.Request.Width + additional_space.Width);
                var dh = Math.Min (h, m_sz.Request.Height + additional_space.Height);
                var placement = _dialog.DialogPlacement;
                double fw, fx;
                // Having both Left and Right stretches the dialog across the full inner width and
                // ignores its requested width. The same applies vertically to Top and Bottom.
                if (placement.HasFlag (DialogPlacement.Left) && placement.HasFlag (DialogPlacement.Right)) {
                    fw = w;
                    fx = 0;
                } else {
                    fw = dw;
                    if (placement.HasFlag (DialogPlacement.Left)) {
                        fx = 0;
                    } else if (placement.HasFlag (DialogPlacement.Right)) {
                        fx = w - fw;
                    } else {
                        fx = (w - fw) / 2;
                    }
                }
                double fh, fy;
                if (placement.HasFlag (DialogPlacement.Top) && placement.HasFlag (DialogPlacement.Bottom)) {
                    fh = h;
                    fy = 0;
                } else {
                    fh = dh;
                    if (placement.HasFlag (DialogPlacement.Top)) {
                        fy = 0;
                    } else if (placement.HasFlag (DialogPlacement.Bottom)) {
                        fy = h - fh;
                    } else {
                        fy = (h - fh) / 2;
                    }
                }
                var d_rect = new Rectangle (x + m.Left + fx, y + m.Top + fy, fw, fh);
                _layout.Layout (d_rect);

                // The left and right shades span the full height beside the dialog. The top and
                // bottom shades cover only the dialog's column, so the four strips do not overlap.
                if (BackgroundViewLeft is object) {
                    var r = new Rectangle (x, y, d_rect.Left, height);
                    BackgroundViewLeft.Layout (r);
                }
                if (BackgroundViewRight is object) {
                    var r = new Rectangle (x + d_rect.Right, y, width - d_rect.Right, height);
                    BackgroundViewRight.Layout (r);
                }
                if (BackgroundViewTop is object) {
                    var r = new Rectangle (x + d_rect.Left, y, d_rect.Width, d_rect.Top);
                    BackgroundViewTop.Layout (r);
                }
                if (BackgroundViewBottom is object) {
                    var r = new Rectangle (x + d_rect.Left, y + d_rect.Bottom, d_rect.Width, height - d_rect.Bottom);
                    BackgroundViewBottom.Layout (r);
                }

            }
        }

        /// <summary>
        /// Always requests 100x100; the real size comes from whatever lays the container out.
        /// </summary>
        protected override SizeRequest OnMeasure (double widthConstraint, double heightConstraint) {
            return new SizeRequest (new Size (100, 100));
        }

        /// <summary>
        /// Clearing _dialog makes later layout passes and taps do nothing. The child views stay
        /// attached.
        /// </summary>
        public void Dispose () {
            _dialog = null;
            BackgroundViewLeft = null;
            BackgroundViewRight = null;
            BackgroundViewTop = null;
            BackgroundViewBottom = null;
        }
    }
}
