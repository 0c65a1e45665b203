/*
 * Guards an AppCompat Forms activity against exceptions thrown while Android delivers key, touch
 * and generic motion events. Each override forwards to the base implementation; if that throws, it
 * logs the exception through Log.Fatal and returns true instead of letting the exception leave the
 * event callback. Returning true reports the event as handled, so after a failure the system does
 * not treat it as unconsumed and pass it on.
 */
using System;
using Android.Runtime;
using Android.Views;
using Xamarin.Forms.Platform.Android;

namespace ALVITIA.PlatformAndroid
{
    /// <summary>
    /// All eleven overrides share the same pattern of forwarding, logging and returning true, so a
    /// new event override added here should follow it to keep the guarantee.
    /// </summary>
    public class FormsAppCompatActivity2 : FormsAppCompatActivity
    {
        public override bool DispatchKeyEvent(KeyEvent e)
        {
            try
            {
                return base.DispatchKeyEvent(e);
            }
            catch (Exception ex)
            {
                Log.Fatal(ex);
                // Only the exception path forces true; on success the base result, true or false,
                // is passed through unchanged.
                return true;
            }
        }

        public override bool DispatchKeyShortcutEvent(KeyEvent e)
        {
            try
            {
                return base.DispatchKeyShortcutEvent(e);
            }
            catch (Exception ex)
            {
                Log.Fatal(ex);
                return true;
            }
        }

        public override bool OnKeyDown([GeneratedEnum] Keycode keyCode, KeyEvent e)
        {
            try
            {
                return base.OnKeyDown(keyCode, e);
            }
            catch (Exception ex)
            {
                Log.Fatal(ex);
                return true;
            }
        }

        public override bool OnKeyUp([GeneratedEnum] Keycode keyCode, KeyEvent e)
        {
            try
            {
                return base.OnKeyUp(keyCode, e);
            }
            catch (Exception ex)
            {
                Log.Fatal(ex);
                return true;
            }
        }

        public override bool OnKeyShortcut([GeneratedEnum] Keycode keyCode, KeyEvent e)
        {
            try
            {
                return base.OnKeyShortcut(keyCode, e);
            }
            catch (Exception ex)
            {
                Log.Fatal(ex);
                return true;
            }
        }

        public override bool OnKeyLongPress([GeneratedEnum] Keycode keyCode, KeyEvent e)
        {
            try
            {
                return base.OnKeyLongPress(keyCode, e);
            }
            catch (Exception ex)
            {
                Log.Fatal(ex);
                return true;
            }
        }

        public override bool OnKeyMultiple([GeneratedEnum] Keycode keyCode, int repeatCount, KeyEvent e)
        {
            try
            {
                // repeatCount and the key code reach the base handler unchanged; only its
                // exception is intercepted.
                return base.OnKeyMultiple(keyCode, repeatCount, e);
            }
            catch (Exception ex)
            {
                Log.Fatal(ex);
                return true;
            }
        }

        public override bool DispatchTouchEvent(MotionEvent ev)
        {
            try
            {
                return base.DispatchTouchEvent(ev);
            }
            catch (Exception ex)
            {
                Log.Fatal(ex);
                return true;
            }
        }

        public override bool OnTouchEvent(MotionEvent e)
        {
            try
            {
                return base.OnTouchEvent(e);
            }
            catch (Exception ex)
            {
                Log.Fatal(ex);
                return true;
            }
        }

        public override bool DispatchGenericMotionEvent(MotionEvent ev)
        {
            try
            {
                return base.DispatchGenericMotionEvent(ev);
            }
            catch (Exception ex)
            {
                Log.Fatal(ex);
                return true;
            }
        }

        public override bool OnGenericMotionEvent(MotionEvent e)
        {
            try
            {
                return base.OnGenericMotionEvent(e);
            }
            catch (Exception ex)
            {
                Log.Fatal(ex);
                return true;
            }
        }
    }
}
