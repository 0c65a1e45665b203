/*
 * Touch highlight drawn as a plain box. StartAnimation restarts the stopwatch and StopAnimation
 * stops it, and both queue _animate on the window's main thread. _animate paints a translucent
 * TouchColor while the stopwatch runs and transparent otherwise, so the stopwatch serves only as
 * an on/off flag here. As a styled control, it returns the highlight background only while
 * hovering, and a transparent border and text.
 */
using System.Diagnostics;
using System;
using Xamarin.Forms;

namespace ALVITIA.Forms
{
  public sealed class TouchAnimation_Primitive : BoxView, ITouchAnimation, IStyledControl
  {
    readonly IWindowContext _window_context;

    public TouchAnimation_Primitive(IWindowContext window_context)
    {
      _window_context = window_context;
    }

    public static readonly BindableProperty TouchColorProperty = BindableProperty.Create(nameof(TouchColor), typeof(Color), typeof(TouchAnimation_Primitive), Color.FromHex("#64a0ed"), BindingMode.OneWay);

    public Color TouchColor
    {
      get { return (Color)GetValue(TouchColorProperty); }
      set { SetValue(TouchColorProperty, value); }
    }

    public void StartAnimation()
    {
      _sw.Restart();
      InvalidateAnimation();
    }

    public void StopAnimation()
    {
      _sw.Stop();
      InvalidateAnimation();
    }

    public void InvalidateAnimation()
    {
      MainThread.Of(_window_context.Wrapper).BeginInvokeOnMainThread(_animate);
    }

    readonly Stopwatch _sw = new Stopwatch();

    void _animate()
    {
      if (_sw.IsRunning)
      {
        // A fixed alpha factor, so the color stays steady instead of changing over time.
        Color = TouchColor.MultiplyAlpha(0.390625);
      }
      else
      {
        Color = Color.Transparent;
      }

      Console.WriteLine($"Color: {Color}");
    }

    Color IStyledControl.GetBackgroundColor(ControlInteractionState state)
    {
      if (state.IsHovering == true)
      {
        return HardcodedStyles.ColorBlockHighlight;
      }

      return Color.Transparent;
    }

    Color IStyledControl.GetBorderColor(ControlInteractionState state)
    {
      return Color.Transparent;
    }

    Color IStyledControl.GetTextColor(ControlInteractionState state)
    {
      return Color.Transparent;
    }
  }
}
