/*
 * Serves the sis type list, marked as server-filtered, with otherwise inherited behaviour.
 */
using ALVITIA.DatabaseSchema;
using ALVITIA.Framework;
using ALVITIA.Models;

namespace ALVITIA.Retail
{
    public sealed class ListTypeSisService : AbstractService<ListTypeSisModel>, IServerFilteredService
    {
    }
}
