using System;
using ALVITIA.Logging;

namespace ALVITIA.Framework
{
	/// <summary>
	/// Builds a "names (guid)" label for log entries, falling back to the device user when the
	/// current user holds no user ids.
	/// </summary>
	public static class UserDescriptionForLoggingExtensions
	{
		public static string GetUserDescriptionForLogging(this Wrapper wrapper)
		{
			try
			{
				ALVITIA.Standard.IUser? current_user = wrapper.AuthenticationDetails.CurrentUser;
				ALVITIA.Standard.IUser? device_user = wrapper.AuthenticationDetails.DeviceUser;
				if (current_user != null && current_user.user_ids.Length == 0)
					return ((device_user?.user_names).ToString() + " (" + (device_user?.user_guid) + ")").Replace(" ()", "");
				else
					return (current_user.user_names.ToString() + " (" + current_user.user_guid + ")").Replace(" ()", "");
			}
			catch (Exception ex)
			{
				// Any failure, including a null current user, is logged and replaced by a fixed
				// label so logging never throws.
				Log.Fatal(ex);
				return "unknown user";
			}
		}
	}
}
