namespace ALVITIA.Framework
{
	/// <summary>
	/// Links to the build server that hands out the app's builds.
	/// </summary>
	public static class BuildserverHelper
	{
		/// <summary>
		/// The server is chosen from the app's short name, as the scanner setup pages choose it
		/// (Inateck_BCST70_SetupPage); path names the app there, the request the build:
		/// https://&lt;server&gt;/&lt;path&gt;/stable or .../latest-beta.
		/// </summary>
		public static string GetBuildServerUrl(string app_name_short, BuildserverRequest request, string path)
		{
			var hostname = app_name_short.Contains("tallerel") ? "app.buildserver-a.example" : "app.buildserver-b.example";
			var build = request == BuildserverRequest.LatestBeta ? "latest-beta" : "stable";
			return $"https://{hostname}/{path}/{build}";
		}
	}
}
