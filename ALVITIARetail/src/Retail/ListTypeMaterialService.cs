/*
 * Exposes the material type list as a lookup-table service whose rows are filtered by division
 * through the type_material_division_id field.
 */
using ALVITIA.DatabaseSchema;
using ALVITIA.Framework;
using ALVITIA.Models;
using ALVITIA.Standard;

namespace ALVITIA.Retail
{
    public sealed class ListTypeMaterialService : 
        AbstractService<ListTypeMaterialModel>, 
        IDivisionFilteredService<ListTypeMaterialModel>
    {
        string IDivisionFilteredService<ListTypeMaterialModel>._getFieldNameDivisionId() => "type_material_division_id";

        public override LookupMode LookupMode => LookupMode.LookupTable;
    }
}
