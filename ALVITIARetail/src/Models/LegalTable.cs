/*
 * Maps the _legal table to LegalModel. Body, type and version name are strings, order and version
 * id are int, and the company id is a RowIdentifier.
 */
using ALVITIA.Standard.Attributes;

using ALVITIA.DatabaseSchema;


namespace ALVITIA.Models
{
    public sealed class LegalTable : Table
    {
        public LegalTable() : base("_legal", typeof (LegalModel))
        {
            this.AddMapping("legal_body", typeof (string));
            // Fully qualified because ALVITIA.Standard is not imported in this file.
            this.AddMapping("legal_company_id", typeof (ALVITIA.Standard.RowIdentifier));
            this.AddMapping("legal_order", typeof (int));
            this.AddMapping("legal_type", typeof (string));
            this.AddMapping("legal_version_id", typeof (int));
            this.AddMapping("legal_version_name", typeof (string));
        }
    }
}
