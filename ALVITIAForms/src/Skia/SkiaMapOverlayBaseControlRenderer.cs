/*
 * Hosts a map overlay element that draws itself with Skia and receives mouse input. Drawing is
 * clipped to the renderer's bounds, and the canvas state is restored afterwards. Hit testing
 * accepts left clicks only when the element can handle double-clicks and right clicks only when it
 * can handle them. A DoubleClickRecognizer kept per renderer decides which left presses count as
 * double-clicks. Right clicks are delivered on press.
 */
using ALVITIA.Exceptions;
using ALVITIA.Forms;
using ALVITIA.Skia;
using Xamarin.Forms;

namespace ALVITIA.Skia
{
    public class SkiaMapOverlayBaseControlRenderer : SkiaVisualElementRenderer<MapOverlayBaseControl>
    {
        public SkiaMapOverlayBaseControlRenderer(SkiaPlatform platform, MapOverlayBaseControl element)
            : base(platform, element)
        {
        }

        protected override void _draw(ICanvas canvas, DrawInfo draw_info, DrawRect bounds)
        {
            // Save and Restore bracket the clip, so the overlay's clipping does not leak into
            // drawing that follows.
            canvas.Save();
            canvas.ClipRect(bounds);

            Element.DrawWithSkia(canvas, draw_info, bounds);

            canvas.Restore();
        }

        protected override bool _canHitTest(HitTestPurposeKind purpose)
        {
            switch (purpose)
            {
                // Left clicks are only hit-tested when the element can handle a double-click,
                // since single left clicks do nothing here.
                case HitTestPurposeKind.BUTTON_LEFT_CLICK: return Element.CanHandleMouseLeftDoubleClick();
                case HitTestPurposeKind.BUTTON_RIGHT_CLICK: return Element.CanHandleMouseRightClick();
                default: return false;
            }
        }

        private readonly DoubleClickRecognizer _doubleclick_recognizer = new DoubleClickRecognizer();
        
        protected override bool _handleMouseLeftDown(DrawPoint p)
        {
            // Every left press is fed to the recognizer, and only a press that it classes as a
            // double-click reaches the element.
            if (_doubleclick_recognizer.CheckIsDoubleClick())
            {
                Element.HandleMouseDoubleClick(p);
            }

            return true;
        }

        protected override bool _handleMouseLeftUp(DrawPoint p)
        {
            return true;
        }

        protected override bool _handleMouseLeftCancel(DrawPoint p)
        {
            return true;
        }

        protected override bool _handleMouseRightDown(DrawPoint p)
        {
            // The right click is delivered on press, so the release and cancel handlers only
            // accept the event.
            Element.HandleMouseRightClick(p);
            return true;
        }

        protected override bool _handleMouseRightUp(DrawPoint p)
        {
            return true;
        }

        protected override bool _handleMouseRightCancel(DrawPoint p)
        {
            return true;
        }
    }
}
