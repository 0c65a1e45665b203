/*
 * Looks up config values by key in the cached ConfigModel rows.
 */
namespace ALVITIA.Framework
{
	using ALVITIA.Models;
	using System.Linq;


	public class ConfigService : AbstractService<ConfigModel>
	{

		public string GetValue(string key)
		{
			// Gives null when no row has the key.
			return CachedData.GetBy(c => c.config_key == key).FirstOrDefault()?.config_value;
		}

	}

}
