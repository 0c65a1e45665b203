/*
 * Service for request transition records, looked up by both key and name.
 */
using ALVITIA.Framework;
using ALVITIA.Models;
using ALVITIA.DatabaseSchema;
using ALVITIA.Expressions;

namespace ALVITIA.Retail
{
	public class RequestTransitionService : AbstractService<RequestTransitionModel> 
	{
		public override LookupMode LookupMode 
		{ 
			get { return LookupMode.KeyAndName; } 
		}
	}
}
