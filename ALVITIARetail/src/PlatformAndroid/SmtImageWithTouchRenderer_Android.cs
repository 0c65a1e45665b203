/*
 * Renders SmtImageWithTouch as a finger-drawing surface whose strokes are painted into an
 * off-screen bitmap that can be cleared or saved as a PNG. The renderer creates one DrawView when
 * it is first attached. The view allocates its bitmap in OnSizeChanged, paints each touch segment
 * into it in OnTouchEvent and copies it to the screen in OnDraw. It reaches the element through
 * static delegates: it installs Clear when constructed, installs Save on draw and on finger lift,
 * and calls SetScrollingEnabled around a stroke. Because those delegates are static, they act on
 * whichever view last assigned them.
 */
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using ALVITIA.Retail;
using System;
using System.ComponentModel;
using System.IO;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Color = Android.Graphics.Color;
using Path = Android.Graphics.Path;
using Log = ALVITIA.Logging.Log;

[assembly: ExportRenderer(typeof(SmtImageWithTouch), typeof(ALVITIA.PlatformAndroid.SmtImageWithTouchRenderer_Android))]

namespace ALVITIA.PlatformAndroid
{
  public class SmtImageWithTouchRenderer_Android : ViewRenderer<SmtImageWithTouch, SmtImageWithTouchRenderer_Android.DrawView>
  {
    public SmtImageWithTouchRenderer_Android(Context context) : base(context)
    {
    }

    protected override void OnElementChanged(ElementChangedEventArgs<SmtImageWithTouch> e)
    {
      base.OnElementChanged(e);

      if (e.OldElement == null)
      {
        // The view is created only when there was no previous element, so a reused renderer keeps
        // its existing DrawView and drawing.
        SetNativeControl(new DrawView(Context));
      }
    }

    protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      base.OnElementPropertyChanged(sender, e);
    }

    public class DrawView : Android.Views.View
    {
      private Path DrawPath;
      private Paint DrawPaint;
      private Paint CanvasPaint;
      private Canvas DrawCanvas;
      private Bitmap CanvasBitmap;
      /// <summary>
      /// Static, so all DrawViews share one colour; OnDraw copies it into DrawPaint on each redraw,
      /// and strokes already in the bitmap keep their colour.
      /// </summary>
      public static Android.Graphics.Color CurrentLineColor { get; set; } = Color.Blue;
      /// <summary>
      /// Base stroke width; Start sets it to 8, and the touch handler offsets it by pressure.
      /// </summary>
      public float PenWidth { get; set; }

      public DrawView(Context context) : base(context)
      {
        Start();
      }

      private void Start()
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

        CanvasPaint = new Paint
        {
          Dither = true
        };

        // Clear mode wipes the bitmap to transparent pixels; before OnSizeChanged has created the
        // canvas, this only requests a redraw.
        SmtImageWithTouch.Clear = () =>
        {
          if (DrawCanvas != null)
          {
            DrawCanvas.DrawColor(new Color(0xAAAAAA), PorterDuff.Mode.Clear);
          }
          Invalidate();
        };
      }

      protected override void OnSizeChanged(int w, int h, int oldw, int oldh)
      {
        base.OnSizeChanged(w, h, oldw, oldh);

        try
        {
          // A new bitmap replaces the old one on every resize, so strokes drawn before a size
          // change are not carried over.
          CanvasBitmap = Bitmap.CreateBitmap(w, h, Bitmap.Config.Argb8888);
          DrawCanvas = new Canvas(CanvasBitmap);
          DrawCanvas.DrawColor(new Color(0xAAAAAA), PorterDuff.Mode.Clear);
        }
        catch (Exception err)
        {
          Log.Error("{0}", err);
        }
      }

      protected override void OnDraw(Canvas canvas)
      {
        base.OnDraw(canvas);
        SetBackgroundColor(Color.Transparent);
        DrawPaint.Color = CurrentLineColor;
        // CanvasBitmap comes only from OnSizeChanged, so this draw relies on sizing having
        // happened first.
        canvas.DrawBitmap(CanvasBitmap, 0, 0, CanvasPaint);
        canvas.DrawPath(DrawPath, DrawPaint);

        // Save is first assigned once the view has drawn, so it always points at this view's
        // SaveBitmap.
        SmtImageWithTouch.Save = () => { return SaveBitmap(); };
      }


      public override bool OnTouchEvent(MotionEvent e)
      {
        float touchx = e.GetX();
        float touchy = e.GetY();
        switch (e.Action)
        {
          // Starts a new stroke at the touch point and asks the element's handler, if any, to turn
          // scrolling off while drawing.
          case MotionEventActions.Down:
            DrawPath.MoveTo(touchx, touchy);
            SmtImageWithTouch.SetScrollingEnabled?.Invoke(false);
            break;
          case MotionEventActions.Move:
            DrawPath.LineTo(touchx, touchy);

            // Each move paints only the segment from the previous point into the bitmap, then
            // restarts the path at the current point, so DrawPath holds at most one segment. The
            // width follows pressure: with PenWidth 8, pressure 0.5 gives 8, 1.0 gives 13 and 0.2
            // gives 5.
            if (!DrawPath.IsEmpty)
            {
              DrawPaint.StrokeWidth = PenWidth + ((e.Pressure - 0.5f) * 10);
              DrawCanvas.DrawPath(DrawPath, DrawPaint);
              DrawPath.Reset();
              DrawPath.MoveTo(touchx, touchy);
            }
            break;
          // Turns scrolling back on and paints any remaining segment before assigning Save again.
          case MotionEventActions.Up:
            SmtImageWithTouch.SetScrollingEnabled?.Invoke(true);

            if (!DrawPath.IsEmpty)
            {
              DrawPaint.StrokeWidth = PenWidth + ((e.Pressure - 0.5f) * 10);
              DrawCanvas.DrawPath(DrawPath, DrawPaint);
              DrawPath.Reset();
            }
            SmtImageWithTouch.Save = () => { return SaveBitmap(); };
            break;
          // Other actions are not consumed and cause no redraw.
          default:
            return false;
        }

        Invalidate();
        return true;
      }

      /// <summary>
      /// Writes the whole bitmap, transparent areas included, as a PNG named by the current Unix
      /// time in seconds under a per-app folder in external storage, and returns that path. On a
      /// write failure it returns null; CreateDirectory sits outside the try, so its exceptions
      /// reach the caller.
      /// </summary>
      protected string SaveBitmap()
      {
        string storageLocation =
            System.IO.Path.Combine(
              Android.OS.Environment.ExternalStorageDirectory.AbsolutePath,
              "syvonex",
              Platform.ApplicationDetails.AppNameShort);
        Directory.CreateDirectory(storageLocation);
        string filepath = System.IO.Path.Combine(storageLocation, System.DateTime.UtcNow.ToUnixTimeSeconds().ToString() + ".png");

        try
        {
          using (Stream stream = File.Create(filepath))
          {
            CanvasBitmap.Compress(Bitmap.CompressFormat.Png, 100, stream);
          }
          return filepath;
        }
        catch (Exception err)
        {
          Log.Error("{0}", err);
          return null;
        }
      }
    }
  }
}
