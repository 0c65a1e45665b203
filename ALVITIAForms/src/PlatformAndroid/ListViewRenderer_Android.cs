/*
 * Renders a Xamarin.Forms ListView on Android with no dividers, with scroll friction that grows
 * with the item count, and with vertical finger movement reported to the element's scroll
 * interception command. The renderer is the native list's touch listener while an element is
 * attached. It carries gesture state between touch events in two fields.
 */
using System;
using Xamarin.Forms;
using Android.Content;
using ALVITIA.Forms.Properties;
using Xamarin.Forms.Platform.Android;
using View = Xamarin.Forms.View;
using ListView = Xamarin.Forms.ListView;
using IVisualElementRenderer = Xamarin.Forms.Platform.Android.IVisualElementRenderer;

namespace ALVITIA.PlatformAndroid
{
  public class ListViewRenderer_Android : ListViewRenderer, Android.Views.View.IOnTouchListener
  {
    public ListViewRenderer_Android(Context context) : base(context)
    {
      AutoPackage = false;
    }

    protected override void OnElementChanged(ElementChangedEventArgs<ListView> e)
    {
      base.OnElementChanged(e);

      Control.DividerHeight = 0;

      if (e.NewElement != null)
      {
        Control.SetOnTouchListener(this);
      }
      else if (e.OldElement != null)
      {
        Control.SetOnTouchListener(null);
      }
    }

    protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
      base.OnElementPropertyChanged(sender, e);

      if (Control?.Adapter != null)
      {
        var cnt = Control.Adapter.Count;
        // Example: 500 items fall in the above-450 band and scroll with 7 times the platform
        // default friction, while 100 items keep the default.
        int x = cnt > 700 ? 10 : cnt > 450 ? 7 : cnt > 350 ? 4 : cnt > 250 ? 3 : cnt > 150 ? 2 : 1;
        Control.SetFriction(Android.Views.ViewConfiguration.ScrollFriction * x);
      }
    }

    /// <summary>
    /// _h is the negated Y where the current segment began; _diff sums the per-event offsets, and
    /// its sign gives the direction seen so far.
    /// </summary>
    float _h;
    float _diff;
    bool Android.Views.View.IOnTouchListener.OnTouch(Android.Views.View v, Android.Views.MotionEvent e)
    {
      float y = -e.GetY();
      switch(e.Action)
      {
        case Android.Views.MotionEventActions.Down:
          _h = y;
          break;
        case Android.Views.MotionEventActions.Move:
        case Android.Views.MotionEventActions.Up:
          float d = y - _h;
          // A sign change between the summed movement and the new offset means the finger
          // reversed, so the segment restarts here. Example: Down at Y 100 sets _h to -100, and a
          // Move at Y 90 gives d 10, which is over 5 and is reported as old -100, new -90.
          if (_diff > 0 && d < 0 || _diff < 0 && d > 0)
          {
            _diff = 0;
            if (Element != null)
            {
              var cmd = Element.GetScollInterceptionCommand();
              cmd?.Execute(new ScollInterceptionEventArgs() { ScrollPositionVerticalOld = _h, ScrollPositionVerticalNew = y });
            }
            _h = y;
          }
          else if (Math.Abs(d) > 5)
          {
            if (Element != null)
            {
              var cmd = Element.GetScollInterceptionCommand();
              cmd?.Execute(new ScollInterceptionEventArgs() { ScrollPositionVerticalOld = _h, ScrollPositionVerticalNew = y });
            }
          }
          _diff += d;
          break;
      }
      return false; // Returning false is required that other touch events can handle this event too!
    }
  }
}
