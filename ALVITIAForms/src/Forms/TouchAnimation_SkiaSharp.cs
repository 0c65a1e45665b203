/*
 * Skia canvas that fills its whole surface with a pulsing TouchColor while the stopwatch runs and
 * clears it otherwise. Start, Stop and InvalidateAnimation each queue InvalidateSurface on the
 * main thread, and that request is the only way this class gets OnPaintSurface to run again.
 */
using System.Diagnostics;
using Xamarin.Forms;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using System;

namespace ALVITIA.Forms
{
  public sealed class TouchAnimation_SkiaSharp : SKCanvasView, ITouchAnimation
  {
    public static readonly BindableProperty TouchColorProperty = BindableProperty.Create(nameof(TouchColor), typeof(Color), typeof(TouchAnimation_SkiaSharp), Color.FromHex("#64a0ed"), BindingMode.OneWay);

    public Color TouchColor
    {
      get { return (Color)GetValue(TouchColorProperty); }
      set { SetValue(TouchColorProperty, value); }
    }

    readonly Stopwatch _sw = new Stopwatch();

    public void StartAnimation()
    {
      _sw.Restart();
      Device.BeginInvokeOnMainThread(() =>
      {
        InvalidateSurface();
      });
    }

    public void StopAnimation()
    {
      _sw.Stop();
      Device.BeginInvokeOnMainThread(() =>
      {
        InvalidateSurface();
      });
    }

    public void InvalidateAnimation()
    {
      Device.BeginInvokeOnMainThread(() =>
      {
        InvalidateSurface();
      });
    }

    protected override void OnPaintSurface(SKPaintSurfaceEventArgs args)
    {
      var info = args.Info;
      var size = Math.Min(info.Width, info.Height);
      var size2 = Math.Max(info.Width, info.Height);

      var canvas = args.Surface.Canvas;
      // Clearing first means a stopped animation leaves a fully transparent surface.
      canvas.Clear(SKColors.Transparent);

      if (_sw.IsRunning == false)
      {
        return;
      }

      // The alpha ranges from 80 to 120 and is recomputed only on each paint. Because
      // ElapsedMilliseconds / 100 is integer division, the sine steps once per 100 ms. For
      // example, at 250 ms the argument is 2, sin(2) ≈ 0.909, and the alpha is 80 + 36.4, stored
      // as byte 116.
      using (var paint = new SKPaint
      {
        Style = SKPaintStyle.StrokeAndFill,
        IsAntialias = true,
        StrokeCap = SKStrokeCap.Round,
        Color = TouchColor.ToSKColor().WithAlpha((byte)(80 + (40 * Math.Abs(Math.Sin(_sw.ElapsedMilliseconds / 100))))),
      })
      {
        canvas.DrawRect(info.Rect, paint);
      }
    }
  }
}
