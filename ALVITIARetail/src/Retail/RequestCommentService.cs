/*
 * Service for request comment models, adding nothing to the base service.
 */
using ALVITIA.Framework;
using ALVITIA.Models;

namespace ALVITIA.Retail
{
	public class RequestCommentService : AbstractService<RequestCommentModel>
	{
	}
}
