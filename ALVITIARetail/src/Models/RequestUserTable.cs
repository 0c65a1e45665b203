/*
 * Registers the request_user table for RequestUserModel, with a uint notification flag and a
 * RowIdentifier user reference column.
 */
using ALVITIA.DatabaseSchema;

namespace ALVITIA.Models
{
    public sealed class RequestUserTable : Table
    {
        public RequestUserTable() : base("request_user", typeof(RequestUserModel))
        {
            AddMapping("request_user_has_request_notifications", typeof(uint));
            AddMapping("request_user_user_id", typeof(ALVITIA.Standard.RowIdentifier));
        }
    }
}
