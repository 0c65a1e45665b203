/*
 * Serves product software types, narrowing every select query built from the base to rows whose
 * in_app is 1.
 */
using ALVITIA.DatabaseQueries;
using ALVITIA.DatabaseSchema;
using ALVITIA.Framework;
using ALVITIA.Models;

namespace ALVITIA.Retail
{
    public sealed class ListTypeProductSoftwareService : AbstractService<ListTypeProductSoftwareModel>
    {
        protected override DatabaseQuery<ListTypeProductSoftwareModel> _getSelect() => base._getSelect()
            .Where(row => row.in_app == 1);
    }
}
