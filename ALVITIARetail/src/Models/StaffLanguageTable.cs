/*
 * Binds the staff_language table to StaffLanguageModel and declares its single string label
 * column.
 */
using ALVITIA.Models;
using ALVITIA.Standard;
using ALVITIA.DatabaseSchema;

namespace ALVITIA.Models
{
    public sealed class StaffLanguageTable : DatabaseSchema.Table
    {
        public StaffLanguageTable() : base("staff_language", typeof(StaffLanguageModel))
        {
            AddMapping("staff_language_label", typeof(string));
        }
    }
}
