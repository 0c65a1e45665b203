using System;
using System.Collections.Generic;
using Android.Views;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms;

namespace ALVITIA.Forms
{
  /// <summary>
  /// Helper control for Android implementation.
  /// </summary>
  public class TouchEffect_Android : PlatformEffect
  {
    /// <summary>
    /// Each effect instance gets its own id, which keys its native view in viewDictionary.
    /// </summary>
    static long lastId;
    readonly long id = ++lastId;

    protected override void OnAttached()
    {
      var view = Control ?? Container;
      if (view != null)
      {
        // The effect only hooks the view when the element has a touch handler.
        var handler = TouchEffect.GetTouchHandler(Element);
        if (handler != null)
        {
          Log.Native($"attach touch effect to control: {view}, tag = {view.Tag}");
          // One listener is shared by all views, so the data for each view travels in Tag. This
          // replaces whatever Tag held before, which is logged first.
          view.SetOnTouchListener(TouchListener.Instance.Value);

          view.Tag = new JavaObjectWrapper
          {
            Element = Element,
            Handler = handler,
          };

          // Lets OnDetached reach the same native view even if Control or Container changed after
          // attaching.
          viewDictionary[id] = view;
        }
      }
    }

    protected override void OnDetached()
    {
      Log.Native($"detach touch effect");
      if (viewDictionary.TryGetValue(id, out var view))
      {
        if (view != null)
        {
          // Mirrors the condition in OnAttached, so only views that were hooked get unhooked.
          if (TouchEffect.GetTouchHandler(Element) != null)
          {
            // A zero Handle means the Java peer is gone; calling into it would fail.
            if (view.Handle != IntPtr.Zero)
            {
              Log.Native($"detach touch effect from control: {view}");
              view.SetOnTouchListener(null);
              view.Tag = null;
              viewDictionary[id] = null;
            }
            else
            {
              Log.Native($"detach touch effect from control: control has already been disposed");
            }
          }
        }
      }
    }

    static readonly Dictionary<long, global::Android.Views.View> viewDictionary = new Dictionary<long, global::Android.Views.View>();


    /// <summary>
    /// Android wrapper to send to the various event handlers that we set.
    /// </summary>
    private class JavaObjectWrapper : Java.Lang.Object
    {

      public Element Element { get; set; }

      public ITouchEffectEvents Handler { get; set; }
    }

    /// <summary>
    /// Android event listener that will be registered on the underlying control.
    /// </summary>
    class TouchListener : Java.Lang.Object, global::Android.Views.View.IOnTouchListener
    {
      internal static readonly Lazy<TouchListener> Instance = new Lazy<TouchListener>(() => new TouchListener());

      /// <summary>
      /// Raised when a touch event is dispatched to a view. This allows listeners to
      /// get a chance to respond before the target view.
      /// </summary>
      /// <param name="v">The view the touch event has been dispatched to.</param>
      /// <param name="e">The MotionEvent object containing full information about the event.</param>
      /// <returns>True if the listener has consumed the event, false otherwise.</returns>
      public bool OnTouch(global::Android.Views.View v, MotionEvent e)
      {
        // Touch coordinates arrive in pixels and are divided by density to give Forms units; x =
        // 300 at density 2.0 gives 150.
        var density = v.Context.Resources.DisplayMetrics.Density;
        var wrapper = v.Tag as JavaObjectWrapper;
        var handler = wrapper?.Handler;

        // Returning false lets the view's own touch handling run. Move and multi-pointer actions
        // are never forwarded.
        if (e.Action == MotionEventActions.Down)
        {
          if (handler != null && handler.SendPressed(new Point(e.GetX() / density, e.GetY() / density)))
          {
            return true;
          }
          else
          {
            return false;
          }
        }

        if (e.Action == MotionEventActions.Up)
        {
          if (handler != null && handler.SendReleased(new Point(e.GetX() / density, e.GetY() / density)))
          {
            return true;
          }
          else
          {
            return false;
          }
        }

        if (e.Action == MotionEventActions.Cancel)
        {
          if (handler != null && handler.SendCanceled(new Point(e.GetX() / density, e.GetY() / density)))
          {
            return true;
          }
          else
          {
            return false;
          }
        }

        return false;
      }
    }
  }
}
