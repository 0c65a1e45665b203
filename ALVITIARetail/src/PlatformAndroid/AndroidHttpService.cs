/*
 * Builds the HTTP User-Agent header from the app name and version, the device user's guid, names
 * and ids, the build timestamp and platform descriptors.
 */
using ALVITIA.Network.Http;

namespace ALVITIA.PlatformAndroid
{
	public sealed class AndroidHttpService : StandardHttpService
	{
		public override string GetUserAgent(string url)
		{
			// Only the user names are URL-encoded, so spaces in them cannot split the
			// space-separated tokens.
			return string.Format("{0}/{1} user_guid/{2} UserName/{3} UserId/{4} BuildTimestamp/{5} {6} {7} {8}",
				Platform.ApplicationDetails.AppNameShort,
				Platform.MSBuild.AppVersionName,
				Wrappers.LatestInstance.AuthenticationDetails.DeviceUser.user_guid,
				System.Net.WebUtility.UrlEncode(Wrappers.LatestInstance.AuthenticationDetails.DeviceUser.user_names.ToString()),
				Wrappers.LatestInstance.AuthenticationDetails.DeviceUser.user_ids,
				Platform.MSBuild.BuildUnixTimestamp,
				Platform.OperatingSystem,
				Platform.RuntimeFramework,
				Platform.UserInterface
			);
		}
	}
}
