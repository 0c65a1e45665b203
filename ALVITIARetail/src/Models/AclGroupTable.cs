/*
 * Registers the acl_group table for AclGroupModel with two string columns, and passes the true
 * flag only to user_company.
 */
using ALVITIA.Standard.Attributes;

using ALVITIA.DatabaseSchema;


namespace ALVITIA.Models
{
    // tbl_table = acl_group

    public sealed class AclGroupTable : Table
    {
        public AclGroupTable() : base("acl_group", typeof(AclGroupModel))
        {
			this.AddMapping("user_company"/* <*> */,    typeof(string), true);
			this.AddMapping("user_role"/* <> */,    typeof(string));
        }      
    }
}
