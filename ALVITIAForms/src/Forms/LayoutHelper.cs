/*
 * Forwards layout recalculation to a replaceable static delegate, and sets a non-public static
 * flag on Xamarin.Forms Layout through reflection.
 */
using System;
using Xamarin.Forms;

namespace ALVITIA.Forms
{
	public static class LayoutHelper
	{
		public static void RecalculateLayout(View view) => RecalculateLayoutFunc.Invoke(view);

		public static void SetStaticLayoutInProgress(bool value)
		{
			try
			{
				// Reflection failures are logged rather than thrown to the caller.
				typeof(Layout).GetField("s_relayoutInProgress", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, value);
			}
			catch (Exception ex)
			{
				Log.Fatal(ex);
			}
		}

		public static Action<View> RecalculateLayoutFunc = Events.Empty<View>;
	}
}
