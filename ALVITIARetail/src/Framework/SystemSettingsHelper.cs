using System.Collections.Immutable;

namespace ALVITIA.Framework
{
	/// <summary>
	/// The device's system settings and signal levels as the platform reports them. Each platform
	/// derives its own helper (AndroidSystemSettingsHelper), which the wrapper hands out.
	/// </summary>
	public abstract class SystemSettingsHelper : BaseService
	{
		public abstract void CheckPlayServices();

		public abstract bool CheckIsLocationEnabled();

		/// <returns>0 (weakest) to 1 (strongest), -1 when unknown.</returns>
		public abstract double GetWifiSignalLevel();

		public abstract ImmutableArray<(string cellType, int dBm)> GetCellSignalLevel();

		public abstract void OpenLocationSettings();
	}
}
