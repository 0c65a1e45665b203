/*
 * Holds the Android context that each background handler receives on construction.
 */
using Android.Content;
using ALVITIA.PlatformAndroid;

namespace ALVITIA.PlatformAndroid
{
	public abstract class BaseBackgroundHandler
	{
		protected Context _context;

		protected BaseBackgroundHandler(Context context)
		{
			_context = context;
		}
	}
}
