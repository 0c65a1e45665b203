/*
 * Declares the request_orderlimit_group table, binding it to RequestOrderlimitGroupModel and
 * mapping its three columns, all as string.
 */
using Newtonsoft.Json;
using ALVITIA.Standard;
using ALVITIA.Standard.Attributes;
using ALVITIA.Standard.Enums;
using ALVITIA.Standard.Factories;
using ALVITIA.Standard.WebInterface;
using ALVITIA.Standard.HostInterface;
using ALVITIA.DatabaseSchema;


namespace ALVITIA.Models
{
    /// <summary>
    /// RequestOrderlimitGroupTable.
    /// </summary>
    public sealed class RequestOrderlimitGroupTable : Table
    {
        /// <summary>
        /// Create a new instance of the table.
        /// </summary>
        public RequestOrderlimitGroupTable() : base("request_orderlimit_group", typeof(RequestOrderlimitGroupModel))
        {
            // These names match the Column attributes on RequestOrderlimitGroupModel's properties
            // one for one, and the string type agrees with those string properties.
            AddMapping("request_orderlimit_group_entity_ids", typeof(string));
            AddMapping("request_orderlimit_group_name", typeof(string));
            AddMapping("request_orderlimit_group_table_name", typeof(string));
        }
    }
}
