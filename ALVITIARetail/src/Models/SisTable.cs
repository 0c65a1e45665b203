/*
 * Registers the sis table name with SisModel as its row type and declares its two row-identifier
 * columns.
 */
using ALVITIA.Models;
using ALVITIA.Standard;
using ALVITIA.DatabaseSchema;

namespace ALVITIA.Models
{
    public sealed class SisTable : DatabaseSchema.Table
    {
        public SisTable() : base("sis", typeof(SisModel))
        {
            // Only this mapping passes true, and only this property carries IndexedAttribute in
            // SisModel.
            AddMapping("s17_postool_id", typeof(RowIdentifier), true);
            AddMapping("type_sis_id", typeof(RowIdentifier));
        }
    }
}
