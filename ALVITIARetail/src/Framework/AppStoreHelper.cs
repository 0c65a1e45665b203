namespace ALVITIA.Framework
{
	/// <summary>
	/// Opens this app's page in the platform's app store, or its latest build on the build server.
	/// Each platform derives its own helper (AndroidAppStoreHelper), which the wrapper hands out.
	/// </summary>
	public abstract class AppStoreHelper : BaseService
	{
		public abstract void OpenCurrentAppInStore();

		/// <param name="beta">The latest beta build instead of the stable one.</param>
		public abstract void OpenCurrentAppOnBuildServer(bool beta);
	}
}
