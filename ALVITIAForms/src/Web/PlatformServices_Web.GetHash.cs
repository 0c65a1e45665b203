namespace ALVITIA.Web
{
	public partial class PlatformServices_Web
	{
		/// <summary>
		/// Xamarin.Forms 5 asks for GetHash where older versions asked for GetMD5Hash; both give
		/// the same hash.
		/// </summary>
		public string GetHash(string input) => GetMD5Hash(input);
	}
}
