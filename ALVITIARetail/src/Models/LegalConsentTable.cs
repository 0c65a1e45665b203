/*
 * Maps the _legal_consent table to LegalConsentModel with four columns, none of them flagged.
 */
using ALVITIA.Standard.Attributes;

using ALVITIA.DatabaseSchema;


namespace ALVITIA.Models
{
    public sealed class LegalConsentTable : Table
    {
        public LegalConsentTable() : base("_legal_consent", typeof (LegalConsentModel))
        {
            // RowIdentifier is written fully qualified because this file has no using directive
            // for ALVITIA.Standard.
            this.AddMapping("legal_consent_legal_id", typeof (ALVITIA.Standard.RowIdentifier));
            this.AddMapping("legal_consent_source", typeof (string));
            this.AddMapping("legal_consent_time_consent", typeof (UnixTimestamp));
            this.AddMapping("legal_consent_user_guid", typeof (string));
        }
    }
}
