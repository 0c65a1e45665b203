namespace ALVITIA.Framework
{
	/// <summary>
	/// Which build of an app a build server link asks for.
	/// </summary>
	public enum BuildserverRequest
	{
		Stable = 0,
		LatestBeta = 1,
	}
}
