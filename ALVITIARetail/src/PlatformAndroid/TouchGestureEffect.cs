/*
 * A platform effect that turns raw Android touch events on the native view into three commands
 * read from the element's gesture properties: started on down, moved on move, stopped on up.
 * OnAttached caches the display metrics, subscribes to Touch and reads the commands, and every
 * later property change reads them again. Positions are converted from pixels to
 * density-independent units before a command sees them. Other actions, such as cancel, are
 * ignored.
 */
using System;
using System.ComponentModel;
using Android.Content;
using Android.Util;
using Android.Views;
using ALVITIA.Framework;
using ALVITIA.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using AView = Android.Views.View;
using Log = ALVITIA.Logging.Log;

namespace ALVITIA.PlatformAndroid
{
    public class TouchGestureEffect: PlatformEffect
    {
        private Command<Point> commandStarted;
        private Command<Point> commandMoved;
        private Command<Point> commandStopped;
        private DisplayMetrics displayMetrics;

        public TouchGestureEffect()
        {
        }

        /// <summary>
        /// Divides by density; for example, (300, 150) px at density 2 gives (150, 75). It needs
        /// displayMetrics from OnAttached, and since Point is a struct, the caller's value is left
        /// unchanged.
        /// </summary>
        private Point PxToDp(Point point)
        {
            point.X = point.X / displayMetrics.Density;
            point.Y = point.Y / displayMetrics.Density;
            return point;
        }

        /// <summary>
        /// All three commands are read again on any property change, whatever the property. An
        /// unset command is null, and its action is then ignored.
        /// </summary>
        protected override void OnElementPropertyChanged(PropertyChangedEventArgs args)
        {
            commandStarted = GestureProperties.GetTouchStartedCommand(Element);
            commandMoved   = GestureProperties.GetTouchMovedCommand(Element);
            commandStopped = GestureProperties.GetTouchStoppedCommand(Element);
        }

        protected override void OnAttached()
        {
            // Uses Control when present, else Container. OnDetached makes the same choice, so it
            // unsubscribes from the same view.
            var control = Control ?? Container;
            Context context = control.Context;
            displayMetrics = context.Resources.DisplayMetrics;
            control.Touch += ControlOnTouch;
            // An empty property name triggers the first read of the commands.
            OnElementPropertyChanged(new PropertyChangedEventArgs(string.Empty));
        }

        private void ControlOnTouch(object sender, AView.TouchEventArgs args)
        {
            var rawEvent = args.Event;
            Command<Point> handler = null;
            if (rawEvent.Action == MotionEventActions.Down)
            {
                handler = commandStarted;
            }
            else if (rawEvent.Action == MotionEventActions.Move)
            {
                handler = commandMoved;
            }
            else if (rawEvent.Action == MotionEventActions.Up)
            {
                handler = commandStopped;
            }

            if (handler!=null)
            {
                float x = rawEvent.GetX();
                float y = rawEvent.GetY();
                var   p = PxToDp(new Point(x, y));
                Log.Debug($"Touch event {rawEvent.Action} detected at ({x},{y}); in forms: ({p.X},{p.Y})");
                // The converted point is passed to CanExecute, and Execute runs only if that
                // returns true.
                if (handler.CanExecute(p))
                {
                    handler.Execute(p);
                }
            }
        }

        protected override void OnDetached()
        {
            var control = Control ?? Container;
            control.Touch -= ControlOnTouch;
        }
    }
}
