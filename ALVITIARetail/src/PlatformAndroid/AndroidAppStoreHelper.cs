/*
 * Sends the user to this app's listing. OpenCurrentAppInStore asks the package manager which
 * activities handle a market: link for the current package and launches the first one from the
 * store package named in the check. If none matches, it opens the store's web page instead.
 * OpenCurrentAppOnBuildServer builds a build-server link for the app's short name and opens it as
 * a view intent; the beta flag only chooses between the latest beta build and the stable build.
 */
using Android.Content.PM;
using Android.Content;
using Android.Net;
using Uri = Android.Net.Uri;

namespace ALVITIA.PlatformAndroid
{
	public sealed class AndroidAppStoreHelper : Framework.AppStoreHelper
	{
		public override void OpenCurrentAppInStore()
		{
			var context = Platform.Android.CurrentActivity;

			var marketIntent = new Intent(Intent.ActionView, Uri.Parse("market://details?id=" + context.PackageName));
			var found = false;

			// Pinning the intent to the matching component sends it straight to that store app
			// instead of to any other app that also handles market: links.
			foreach (var resolveInfo in context.PackageManager.QueryIntentActivities(marketIntent, default(PackageInfoFlags)))
			{
				if (resolveInfo.ActivityInfo.ApplicationInfo.PackageName == "com.android.vending")
				{
					var ai = resolveInfo.ActivityInfo;
					var componentName = new ComponentName(ai.ApplicationInfo.PackageName, ai.Name);

					marketIntent.SetFlags(ActivityFlags.ResetTaskIfNeeded | ActivityFlags.NewTask);
					marketIntent.SetComponent(componentName);

					context.StartActivity(marketIntent);

					found = true;
					break;
				}
			}

			// Also reached when no activity handles market: links at all, so the browser page is
			// the fallback.
			if(!found)
			{
				var webIntent = new Intent(Intent.ActionView, Uri.Parse("https://play.google.com/store/apps/details?id=" + context.PackageName));
				context.StartActivity(webIntent);
			}
		}

		public override void OpenCurrentAppOnBuildServer(bool beta)
		{
			var context = Platform.Android.CurrentActivity;

			string url;
			Intent webIntent;
			if (beta)
			{
				url = BuildserverHelper.GetBuildServerUrl(Platform.ApplicationDetails.AppNameShort, BuildserverRequest.LatestBeta, "app_name/" + Platform.ApplicationDetails.AppNameShort);
				webIntent = new Intent(Intent.ActionView, Uri.Parse(url));
				context.StartActivity(webIntent);
				return;
			}

			url = BuildserverHelper.GetBuildServerUrl(Platform.ApplicationDetails.AppNameShort, BuildserverRequest.Stable, "app_name/" + Platform.ApplicationDetails.AppNameShort);
			webIntent = new Intent(Intent.ActionView, Uri.Parse(url));
			context.StartActivity(webIntent);
		}
	}
}
