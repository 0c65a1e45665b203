/*
 * Service for request status records, with lookups by both key and name.
 */
using ALVITIA.Framework;
using ALVITIA.Models;
using ALVITIA.DatabaseSchema;

namespace ALVITIA.Retail
{
	public class RequestStatusService : AbstractService<RequestStatusModel> 
	{
		public override LookupMode LookupMode 
			{ 
				get { return LookupMode.KeyAndName; } 
			}
	}
}
