/*
 * Converts between Xamarin.Forms geometry and color types and the Draw* types, and schedules
 * redraws by finding the Skia renderer registered for a model. The converters narrow doubles to
 * floats going into Draw* types and widen them going back. GetScreenCoordinates adds up positions
 * along the parent chain.
 */
using Xamarin.Forms;

namespace ALVITIA.Skia
{
    public static class SkiaExtensions
    {
        public static void SkiaRendererInvalidate(this IElementModel model)
        {
            // A null model is ignored, and a model with no registered renderer does nothing
            // because of the null-conditional call.
            if (model is null) { return; }
            SkiaRegistrar.GetRenderer(model)?.SendScheduleSkiaInvalidation();
        }

        public static void SkiaRendererInvalidate(this VisualElement element)
        {
            if (element is null) { return; }
            // A Forms element is wrapped as an element model first, so both overloads end in the
            // same lookup.
            SkiaRendererInvalidate(ElementModel.ToElementModel(element));
        }

        /// <summary>
        /// Adds the element's X and Y to those of every VisualElement ancestor, and skips
        /// non-visual parents while the walk goes on. For example, a view at (5,5) inside a layout
        /// at (10,20) inside a page at (0,0) gives (15,25).
        /// </summary>
        public static (double x, double y) GetScreenCoordinates(this VisualElement view)
        {
            double x = view.X;
            double y = view.Y;
            for (var parent = view.Parent; parent != null; parent = parent.Parent)
            {
                if (parent is VisualElement parent_view)
                {
                    x += parent_view.X;
                    y += parent_view.Y;
                }
            }
            return (x, y);
        }

        #region Point

        public static Point ToFormsPoint(this DrawPointI point)
        {
            return new Point(point.X, point.Y);
        }

        public static Point ToFormsPoint(this DrawPoint point)
        {
            return new Point(point.X, point.Y);
        }

        public static DrawPoint ToDrawPoint(this Point point)
        {
            return new DrawPoint((float)point.X, (float)point.Y);
        }

        #endregion Point

        #region Size

        public static Size ToFormsSize(this DrawSizeI size)
        {
            return new Size(size.Width, size.Height);
        }

        public static Size ToFormsSize(this DrawSize size)
        {
            return new Size(size.Width, size.Height);
        }

        public static DrawSize ToDrawSize(this Size size)
        {
            return new DrawSize((float)size.Width, (float)size.Height);
        }

        #endregion Size

        #region Rectangle + RectF

        public static Rectangle ToFormsRect(this DrawRectI rect)
        {
            return new Rectangle(rect.Left, rect.Top, rect.Width, rect.Height);
        }

        public static Rectangle ToFormsRect(this DrawRect rect)
        {
            return new Rectangle(rect.Left, rect.Top, rect.Width, rect.Height);
        }

        public static DrawRect ToDrawRect(this Rectangle rect)
        {
            // DrawRect is built from left, top, right and bottom, while the reverse conversions
            // take width and height. For example, Rectangle(10,20,30,40) becomes
            // DrawRect(10,20,40,60).
            return new DrawRect((float)rect.Left, (float)rect.Top, (float)rect.Right, (float)rect.Bottom);
        }

        #endregion Rectangle + RectF

        #region Color

        public static Xamarin.Forms.Color ToFormsColor(this DrawColor color)
        {
            // Byte channels from 0 to 255 are scaled to doubles from 0 to 1.
            return new Xamarin.Forms.Color(color.Red / 255.0, color.Green / 255.0, color.Blue / 255.0, color.Alpha / 255.0);
        }

        public static DrawColor ToDrawColor(this Xamarin.Forms.Color color)
        {
            // Multiplying by 255 and casting truncates, so a channel of 0.5 becomes 127, not 128,
            // and round trips can lose one step.
            return new DrawColor((byte)(color.R * 255.0), (byte)(color.G * 255.0), (byte)(color.B * 255.0), (byte)(color.A * 255.0));
        }

        #endregion Color
    }
}
