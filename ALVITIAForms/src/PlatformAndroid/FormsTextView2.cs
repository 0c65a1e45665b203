/*
 * An Android TextView with scrollbars turned off whose PerformClick catches any exception, logs it
 * as fatal, shows it in a message box and reports the click as not handled by returning false.
 */
using Android.Content;
using ALVITIA.Localization;
using ALVITIA.Localization.Effects;
using System;
using Xamarin.Forms;
using Log = ALVITIA.Logging.Log;
using DynamicDialogs = ALVITIA.Standard;

namespace ALVITIA.PlatformAndroid
{
	public class FormsTextView2 : Android.Widget.TextView
	{
		internal FormsTextView2(Context context) 
			: base(context)
		{
			HorizontalScrollBarEnabled = false;
			VerticalScrollBarEnabled = false;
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
	}
}
