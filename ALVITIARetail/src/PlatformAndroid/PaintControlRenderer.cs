/*
 * Shows a freehand drawing surface for a Xamarin.Forms PaintControl on Android. The renderer
 * creates the native view once and links it to the current element in both directions, clearing
 * the links of a replaced element. Touches build a path that is painted segment by segment into an
 * offscreen bitmap sized to the view, and each draw shows that bitmap. The bitmap can then be
 * saved on its own or stretched over an existing image file, which is rewritten as JPEG.
 */
using System;
using System.ComponentModel;
using Android.Content;
using Android.Graphics;
using Android.Views;
using ALVITIA.Framework;
using ALVITIA.Logging;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace ALVITIA.PlatformAndroid
{
    public class PaintControlRenderer : ViewRenderer<PaintControl, NativeView_PaintControl>
    {
        public PaintControlRenderer(Context context) : base(context)
        {
            AutoPackage = false;
        }

        protected override void OnElementChanged(ElementChangedEventArgs<PaintControl> e)
        {
            base.OnElementChanged(e);

            // The native view is made only on the first element change; later changes reuse it and
            // only swap the links below.
            if (Control == null)
            {
                var view = new NativeView_PaintControl(Context);
                SetNativeControl(view);
            }

            if (e.OldElement != null)
            {
                Control.Element = null;
                e.OldElement.NativeView = null;
            }

            if (e.NewElement != null)
            {
                Control.Element = e.NewElement;
                e.NewElement.NativeView = Control;
            }
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            // Disposing the renderer also disposes the native view it created.
            if (disposing)
            {
                if (Control != null) Control.Dispose();
            }
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
        }
    }

    public class NativeView_PaintControl : Android.Views.View, INativeView_PaintControl
    {
        /// <summary>
        /// Static, so one value is shared by every instance; OnDraw copies it into the stroke
        /// paint, so strokes made after the next draw use it.
        /// </summary>
        public static Android.Graphics.Color CurrentLineColor { get; set; } = Android.Graphics.Color.OrangeRed;
        private readonly Path DrawPath;
        private readonly Paint DrawPaint;
        private readonly Paint CanvasPaint;
        /// <summary>
        /// Draws into CanvasBitmap; both are replaced on each size change and stay null until the
        /// first one.
        /// </summary>
        private Canvas DrawCanvas;
        private Bitmap CanvasBitmap;

        public PaintControl Element { get; set; }

        public NativeView_PaintControl(Context context) : base(context)
        {
            PenWidth = 8;
            DrawPath = new Path();
            DrawPaint = new Paint
            {
                Color = CurrentLineColor,
                AntiAlias = true,
                StrokeWidth = PenWidth
            };
            DrawPaint.SetStyle(Paint.Style.Stroke);
            DrawPaint.StrokeJoin = Paint.Join.Round;
            DrawPaint.StrokeCap = Paint.Cap.Round;
            CanvasPaint = new Paint(PaintFlags.Dither);
        }

        public void Clear()
        {
            if (DrawCanvas != null)
            {
                // PorterDuff Clear mode sets every pixel to transparent, whatever color is passed.
                DrawCanvas.DrawColor(new Android.Graphics.Color(0xAAAAAA), PorterDuff.Mode.Clear);
            }

            Invalidate();
        }

        public float PenWidth { get; set; }

        protected override void OnSizeChanged(int w, int h, int oldw, int oldh)
        {
            base.OnSizeChanged(w, h, oldw, oldh);
            // Bitmap.CreateBitmap rejects a zero or negative size, so each side is raised to at
            // least one pixel.
            if (w <= 0) w = 1;
            if (h <= 0) h = 1;

            try
            {
                // A new bitmap is made on every size change, so anything drawn before is lost. If
                // creation fails, the error is only logged and the previous bitmap and canvas stay
                // in use.
                CanvasBitmap = Bitmap.CreateBitmap(w, h, Bitmap.Config.Argb8888);
                DrawCanvas = new Canvas(CanvasBitmap);
                DrawCanvas.DrawColor(new Android.Graphics.Color(0xAA2211), PorterDuff.Mode.Clear);
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }

        protected override void OnDraw(Canvas canvas)
        {
            base.OnDraw(canvas);

            this.SetBackgroundColor(Android.Graphics.Color.Transparent);
            DrawPaint.Color = CurrentLineColor;

            // The committed strokes come from the bitmap; the path drawn on top holds only the
            // segment not yet committed.
            canvas.DrawBitmap(CanvasBitmap, 0, 0, CanvasPaint);
            canvas.DrawPath(DrawPath, DrawPaint);
        }

        public override bool OnTouchEvent(MotionEvent e)
        {
            float touchX = e.GetX();
            float touchY = e.GetY();
            // The stroke_width_percent setting is stored as 100 if absent and clamped to 5..200,
            // then scales the pen; 150 gives 1.5.
            double strokeWidthModifier = ((int)Wrappers.LatestInstance.Settings().GetOrEnsureExists("stroke_width_percent", () => 100)).Clamp(5, 200) / 100.0;

            switch (e.Action)
            {
                // Returning true for Down is what keeps Android sending the Move and Up events of
                // this gesture.
                case MotionEventActions.Down:
                    DrawPath.MoveTo(touchX, touchY);
                    break;
                case MotionEventActions.Move:
                    DrawPath.LineTo(touchX, touchY);
                    if (!DrawPath.IsEmpty)
                    {
                        // Each segment is committed with its own width and the path then restarts
                        // at the current point, so pressure can vary the width along a stroke.
                        // With PenWidth 8, modifier 1 and pressure 1.0, the width is 8 + 0.5 * 10
                        // * 1 = 13; pressure 0 gives 3, and the result is kept within 1..20.
                        DrawPaint.StrokeWidth = (float)(PenWidth * strokeWidthModifier + (e.Pressure - 0.5) * 10 * (float)Math.Sqrt(strokeWidthModifier)).Clamp(1.0, 20.0);
                        DrawCanvas.DrawPath(DrawPath, DrawPaint);
                        DrawPath.Reset();
                        DrawPath.MoveTo(touchX, touchY);
                    }
                    break;
                case MotionEventActions.Up:
                    if (!DrawPath.IsEmpty)
                    {
                        DrawPaint.StrokeWidth = (float)(PenWidth * strokeWidthModifier + (e.Pressure - 0.5) * 10 * (float)Math.Sqrt(strokeWidthModifier)).Clamp(1.0, 20.0);
                        DrawCanvas.DrawPath(DrawPath, DrawPaint);
                        DrawPath.Reset();
                    }
                    break;
                // Other actions, such as Cancel, are not consumed and cause no redraw.
                default:
                    return false;
            }

            Invalidate();
            return true;
        }

        public bool Save(string fullpath)
        {
            try
            {
                // File.Create overwrites any existing file at the path.
                using (var output = System.IO.File.Create(fullpath))
                {
                    // The extension check is case-sensitive, so names ending in .JPG, or in any
                    // other extension, are written as PNG.
                    if (fullpath.EndsWith(".jpg", StringComparison.Ordinal))
                    {
                        CanvasBitmap.Compress(Bitmap.CompressFormat.Jpeg, 100, output);
                    }
                    else if (fullpath.EndsWith(".png", StringComparison.Ordinal))
                    {
                        CanvasBitmap.Compress(Bitmap.CompressFormat.Png, 100, output);
                    }
                    else
                    {
                        CanvasBitmap.Compress(Bitmap.CompressFormat.Png, 100, output);
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                Log.Fatal(exception: ex);
                return false;
            }
        }

        public bool DrawOverFile(string fullpath)
        {
            try
            {
                var options = new BitmapFactory.Options();
                options.InJustDecodeBounds = false;
                // The file is decoded at full size so that the drawing can be laid over it pixel
                // for pixel.
                using (Bitmap bitmap = BitmapFactory.DecodeFile(fullpath, options))
                {
                    int width = bitmap.Width;
                    int height = bitmap.Height;

                    using (var image = Bitmap.CreateBitmap(width, height, bitmap.GetConfig()))
                    using (var canvas = new Canvas(image))
                    {
                        canvas.DrawBitmap(bitmap, 0, 0, null);

                        // The drawing is stretched to the image's size, so its aspect ratio
                        // follows the file rather than the view.
                        using (Bitmap scaled = Bitmap.CreateScaledBitmap(this.CanvasBitmap, width, height, true))
                        {
                            canvas.DrawBitmap(scaled, 0, 0, null);
                            // The result replaces the file it was read from, always as JPEG at
                            // quality 80, whatever the file's extension.
                            using (var output = Wrappers.LatestInstance.Get<ALVITIA.Standard.IStorageFileService>().OpenStream(fullpath, System.IO.FileMode.Create, System.IO.FileAccess.Write))
                            {
                                image.Compress(Bitmap.CompressFormat.Jpeg, 80, output);
                            }
                        }

                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                // An undecodable file also ends here, since DecodeFile then returns null and
                // reading its width throws.
                Log.Fatal(exception: ex);
                return false;
            }
        }
    }
}
