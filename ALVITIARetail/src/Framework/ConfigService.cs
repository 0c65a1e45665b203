namespace ALVITIA.Framework
{
	using ALVITIA.Models;
	using System.Linq;


	public class ConfigService : AbstractService<ConfigModel>
	{

		/// <summary>
		/// Returns null when no cached row has the key; with duplicates the first match wins.
		/// </summary>
		public string GetValue(string key)
		{
			var confige = CachedData.GetBy(c => c.config_key == key);
			return confige.FirstOrDefault()?.config_value;
		}

	}

}
