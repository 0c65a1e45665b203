/*
 * Renders a Xamarin.Forms ScrollView on Android, reporting vertical offsets to the element's
 * scroll interception command and handling programmatic scroll requests itself. SetElement swaps
 * the element's ScrollToRequested delegate by reflection so that OnScrollToRequested handles these
 * requests. Reports go out at once, or through a TimerLoop when the element supplies a non-zero
 * delay via IDelayedScrollView. The loop starts on attach and stops on detach. The _isAttached and
 * _disposed flags stop the asynchronous scroll request and its animation once the view leaves the
 * window or is disposed.
 */
using System;
using Xamarin.Forms;
using ALVITIA.Forms;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Xamarin.Forms.Platform.Android;
using View = Android.Views.View;
using ViewGroup = Android.Views.ViewGroup;
using Android.Animation;
using AndroidX.Core.View;
using System.Threading.Tasks;
using Orientation = Android.Widget.Orientation;
using Android.Graphics;
using System.Reflection;
using ALVITIA.Forms.Properties;
using ALVITIA.Standard;
using ALVITIA.Logging;
using Log = ALVITIA.Logging.Log;
using VisualElement = Xamarin.Forms.VisualElement;

namespace ALVITIA.PlatformAndroid
{
  public class ScrollViewRenderer_Android : ScrollViewRenderer, IVisualElementRenderer
  {
    private bool _isAttached;
    private bool _disposed;

    private TimerLoop _timerloop;
    private TimeSpan _timerloop_delay;
    private double? _timerloop_old_y_translated;

    public ScrollViewRenderer_Android(Android.Content.Context context) : base(context) {
      // This 80 ms loop lasts only until SetElement, which either gives it the element's delay or
      // stops and discards it.
      _timerloop = new TimerLoop(TimeSpan.FromMilliseconds(80)); 
    }

    public new void SetElement(VisualElement element)
    {
      Xamarin.Forms.ScrollView oldElement = Element as Xamarin.Forms.ScrollView;
      if (oldElement != null)
      {
        // Weird havoc, when we don't clear the stop the request.
        Type formsScrollView = typeof(Xamarin.Forms.ScrollView);
        const BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public;
        // Nulling the event field drops every handler on the outgoing element, including the base
        // renderer's.
        formsScrollView.GetField("ScrollToRequested", flags).SetValue(oldElement, null);
      }

      base.SetElement(element);

      // Overwrite custom handling of "XAMARIN ARGH!!!" workaround - Please look it up 
      var newElement = Element as Xamarin.Forms.ScrollView;
      if (newElement != null)
      {
        Type formsScrollView = typeof(Xamarin.Forms.ScrollView);
        const BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public;
        formsScrollView.GetField("ScrollToRequested", flags).SetValue(newElement, null);
        // The field is cleared after base.SetElement, which replaces the handler the base renderer
        // subscribed with this one alone.
        formsScrollView.GetField("ScrollToRequested", flags).SetValue(newElement, new EventHandler<ScrollToRequestedEventArgs>(OnScrollToRequested));
      }

      // A missing interface and a zero delay both give default, which selects immediate reporting
      // in OnScrollChanged.
      _timerloop_delay = ((Element as IDelayedScrollView)?.GetScrollEventDelay()) ?? default(TimeSpan);
      if (_timerloop_delay != default(TimeSpan))
      {
        if (_timerloop == null)
          _timerloop = new TimerLoop(_timerloop_delay);
        _timerloop.Delay = _timerloop_delay;
      }
      else
      {
        _timerloop?.Stop();
        _timerloop = null;
      }
    }

    protected override void OnScrollChanged(int l, int t, int oldl, int oldt)
    {
      base.OnScrollChanged(l, t, oldl, oldt);

      DK_Benchmark.StartMethod();
      var context = Context;
      if (Element != null)
      {
        if (_timerloop != null)
        {
          // Offsets are converted from pixels to device-independent units. The old position is
          // kept only when none is pending, so a queued report spans from the last reported
          // position to the newest one.
          var y_old = context.FromPixels(oldt);
          var y = context.FromPixels(t);
          if (!_timerloop_old_y_translated.HasValue)
            _timerloop_old_y_translated = y_old;

          _timerloop.QueueSingleAction(() =>
          {
            // Element is checked again on the main thread because it can be cleared between
            // queuing and running.
            Device.BeginInvokeOnMainThread(() =>
            {
              if (Element == null)
                return;
              var cmd = Element.GetScollInterceptionCommand();
              cmd?.Execute(new ScollInterceptionEventArgs() { ScrollPositionVerticalOld = _timerloop_old_y_translated.GetValueOrDefault(), ScrollPositionVerticalNew = y});
              _timerloop_old_y_translated = y;
            });
          });
        }
        else
        {
          _timerloop_old_y_translated = null;
          var cmd = Element.GetScollInterceptionCommand();
          cmd?.Execute(new ScollInterceptionEventArgs() { ScrollPositionVerticalOld = context.FromPixels(oldt), ScrollPositionVerticalNew = context.FromPixels(t) });
        }
      }

      DK_Benchmark.StopMethod();
    }

    public override void OnAttachedToWindow()
    {
      base.OnAttachedToWindow();
      _isAttached = true;
      if (_timerloop_delay != default(TimeSpan))
      {
        if (_timerloop == null)
          _timerloop = new TimerLoop(_timerloop_delay);
      }
      _timerloop?.Start();
    }

    protected override void OnDetachedFromWindow()
    {
      _timerloop?.Stop();
      base.OnDetachedFromWindow();
      _isAttached = false;
    }

    protected override void Dispose(bool disposing)
    {
      // This flag is set before base disposal so the awaiting scroll request and any running
      // animator can see it and stop.
      _disposed = true;
      base.Dispose(disposing);
    }

    static int GetDistance(double start, double position, double v)
    {
      // Linear interpolation: start 100, target 300 and progress 0.25 give 150.
      return (int)(start + (position - start) * v);
    }

    private async void OnScrollToRequested(object sender, ScrollToRequestedEventArgs e)
    {
      if (!_isAttached)
        return;

      var view = (Xamarin.Forms.ScrollView)Element;

      if (view.Orientation != ScrollOrientation.Vertical)
      {
        Log.Fatal($"Scroll orientation not supported: {view.Orientation}");
        return;
      }

      // While a layout pass is pending, this waits in 1 ms steps for at most 10 rounds so the
      // target comes from current layout, and returns if disposed meanwhile.
      int cycle = 0;
      while (IsLayoutRequested)
      {
        await Task.Delay(TimeSpan.FromMilliseconds(1));
        if (_disposed)
          return;
        cycle++;
        if (cycle >= 10)
          break;
      }

      Android.Content.Context context = Context;

      int x = (int)context.ToPixels(e.ScrollX);
      int y = (int)context.ToPixels(e.ScrollY);

      int currentY = ScrollY;
      /* Xamarin unlike Apple won't immediately run this over the Element we can operate on so we may need to do this ourselves or it will fail
		* because it scrolls to undefined coordinates
		*/
      if (e.Mode == ScrollToMode.Element)
      {
        Xamarin.Forms.Point layoutCoordinates = Controller.GetScrollPositionForElement(e.Element as VisualElement, e.Position);
        x = (int)context.ToPixels(layoutCoordinates.X);
        y = (int)context.ToPixels(layoutCoordinates.Y);
      }

      if (e.ShouldAnimate)
      {
        // The animator runs from 0 to 1 over 300 ms. Each frame scrolls vertically to that
        // fraction of the way from the start position, and the horizontal target is not used.
        ValueAnimator animator = ValueAnimator.OfFloat(new float[] { 0, 1 });
        animator.SetDuration(300);
        animator.Update += (object o, ValueAnimator.AnimatorUpdateEventArgs animatorUpdateEventArgs) =>
        {
          double position = (double)animatorUpdateEventArgs.Animation.AnimatedValue;

          int tY = GetDistance(currentY, y, position);
          if (!_isAttached || _disposed || view == null)
          {
            animator.Cancel();
            return;
          }

          ScrollTo(0, tY);
        };
        animator.AnimationEnd += (object a, EventArgs b) =>
        {
          // Scroll finished is reported only after the animation ends, and only while a Controller
          // exists.
          if (Controller == null)
            return;
          Controller.SendScrollFinished();
        };
        animator.Start();
      }
      else
      {
        ScrollTo(x, y);
        Controller.SendScrollFinished();
      }
    }
  }
}
