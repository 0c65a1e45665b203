/*
 * An Android EditText that hides the soft keyboard and raises OnKeyboardBackPressed when Back is
 * pressed, and that logs exceptions thrown during click or key-up handling instead of letting them
 * propagate.
 */
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Views.InputMethods;
using ALVITIA.Localization;
using ALVITIA.Localization.Effects;
using System;
using Xamarin.Forms;
using Log = ALVITIA.Logging.Log;
using DynamicDialogs = ALVITIA.Standard;

namespace ALVITIA.PlatformAndroid
{
	public class FormsEditText2 : Android.Widget.EditText
	{
		#region events

		internal event EventHandler OnKeyboardBackPressed;

		#endregion

		internal FormsEditText2(Context context) 
			: base(context)
		{
		}

		public override bool PerformClick()	
		{
			try
			{
				return base.PerformClick();
			}
			catch (Exception ex)
			{
				Log.Fatal(ex);
				DynamicDialogs.Dialogs.OpenMessageBox(null,
					$"Exception during PerformClick on {this?.GetType().Name}: {ex}");

				return false;
			}
		}

		public override bool OnKeyPreIme([GeneratedEnum] Keycode keyCode, KeyEvent e)
		{
			// Returning true consumes the Back press before the input method sees it, so the
			// keyboard is hidden here rather than by the system.
			if (keyCode == Keycode.Back && e.Action == KeyEventActions.Down)
			{
				KeyboardManager.HideKeyboard(this, false);
				OnKeyboardBackPressed?.Invoke(this, EventArgs.Empty);
				return true;
			}

			return base.OnKeyPreIme(keyCode, e);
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
				// After a failure the key is reported as handled, so it is not passed on further.
				return true;
			}
		}
	}
}
