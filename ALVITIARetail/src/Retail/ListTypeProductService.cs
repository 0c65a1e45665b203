/*
 * Serves product types as a lookup table marked as server-filtered and filtered by division
 * through the type_product_division_id field.
 */
using ALVITIA.DatabaseSchema;
using ALVITIA.Framework;
using ALVITIA.Models;

namespace ALVITIA.Retail
{
    public sealed class ListTypeProductService : AbstractService<ListTypeProductModel>, IServerFilteredService, IDivisionFilteredService<ListTypeProductModel>
    {
        public override LookupMode LookupMode => LookupMode.LookupTable;

        string IDivisionFilteredService<ListTypeProductModel>._getFieldNameDivisionId() => "type_product_division_id";
    }
}
