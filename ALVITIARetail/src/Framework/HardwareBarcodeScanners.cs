/*
 * Gathers every IHardwareBarcodeScanner instance the wrapper provides, keeping only the first
 * object for each concrete type's full name.
 */
using System.Collections.Generic;
using System.Linq;
using ALVITIA.MoreLinq;

namespace ALVITIA.Framework
{
	public static class HardwareBarcodeScanners
	{
		public static IEnumerable<IHardwareBarcodeScanner> GetSupportedHardwareScanners(Wrapper wrapper)
		{
			return wrapper
				.GetMultiple(t => typeof(IHardwareBarcodeScanner).IsAssignableFrom(t))
				.OfType<IHardwareBarcodeScanner>()
				.DistinctBy(o => o.GetType().FullName);
		}
	}
}
