/*
 * Exposes one shared instance through a static property; the private constructor blocks outside
 * creation.
 */
using ALVITIA.Network.Http;
using ALVITIA.Standard;
using ALVITIA.Logging;
using ALVITIA.Forms;
using ALVITIA.Models;

namespace ALVITIA.Framework
{
	public sealed class FmsService
	{
		public static FmsService Instance { get; set; } = new FmsService();
		
		private FmsService() { }
	}
}
