/*
 * Binds the smt_request table to SmtRequestModel and declares its one string column, whose name
 * matches the model's ColumnAttribute.
 */
using ALVITIA.Models;
using ALVITIA.Standard;
using ALVITIA.DatabaseSchema;

namespace ALVITIA.Models
{
    public sealed class SmtRequestTable : DatabaseSchema.Table
    {
        public SmtRequestTable() : base("smt_request", typeof(SmtRequestModel))
        {
            AddMapping("smt_request_delivery_note_file_guid", typeof(string));
        }
    }
}
