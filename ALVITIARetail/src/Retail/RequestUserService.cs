/*
 * Service for request user records, keeping the base service behaviour unchanged.
 */
using ALVITIA.DatabaseSchema;
using ALVITIA.Framework;
using ALVITIA.Models;

namespace ALVITIA.Retail
{
	public class RequestUserService : AbstractService<RequestUserModel>
	{
		
	}
}
