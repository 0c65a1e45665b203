/*
 * Service for request watcher records, with no changes to the base service.
 */
using ALVITIA.Framework;
using ALVITIA.Models;
using ALVITIA.DatabaseSchema;

namespace ALVITIA.Retail
{
	public class RequestWatcherService : AbstractService<RequestWatcherModel>
	{
	}
}
