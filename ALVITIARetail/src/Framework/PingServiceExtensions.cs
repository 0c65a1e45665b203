/*
 * Connectivity extension methods that forward to the PingService of a window context's wrapper to
 * show connectivity and password error dialogs. Each returns false without doing anything when the
 * window context is null, and otherwise returns what PingService returns.
 */
using ALVITIA;
using ALVITIA.Standard;
using ALVITIA.Network.Http;
using System.Collections.Immutable;
using ALVITIA.Resources;
using ALVITIA.Forms;
using ALVITIA.Diagnostics;

namespace ALVITIA.Framework
{
	public static class PingServiceExtensions
	{
		public static bool ShowErrorDialog(this Connectivity connectivity, IWindowContext window_context)
		{
			if(window_context == null)
			{
				return false;
			}

			return window_context.Wrapper.Get<PingService>().ShowErrorDialog(window_context, connectivity);
		}

		public static bool ShowErrorIfLocalPasswortIsOutdated(this Connectivity connectivity, IWindowContext window_context)
		{
			if(window_context == null)
			{
				return false;
			}

			return window_context.Wrapper.Get<PingService>().ShowErrorIfLocalPasswortIsOutdated(window_context, connectivity);
		}

		public static bool ShowErrorIfPasswortIsExpired(this Connectivity connectivity, IWindowContext window_context)
		{
			if(window_context == null)
			{
				return false;
			}

			return window_context.Wrapper.Get<PingService>().ShowErrorIfPasswortIsExpired(window_context, connectivity);
		}
	}
}
