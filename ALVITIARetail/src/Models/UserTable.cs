/*
 * Declares the user table for UserModel, with UseSharedData returning false. The constructor
 * registers twenty-seven columns in alphabetical order. Twenty-one of them are the columns of
 * account_user with a user_ prefix in place of account_user_, including the uint timeout and
 * expiry columns. The rest are dummy1, shop_id and four division columns. The flagged columns are
 * shop_id and the four user_name columns.
 */
using System.Collections.Immutable;
using ALVITIA.Standard;
using ALVITIA.Standard.Attributes;
using ALVITIA.DatabaseSchema;
using Newtonsoft.Json;


namespace ALVITIA.Models
{
    // tbl_table = user

    public sealed partial class UserTable : Table
    {
        public override bool UseSharedData => false;
        
        public UserTable() : base("user", typeof(UserModel))
        {
            // dummy1 is a plain string column. It comes first only because the mappings are sorted
            // by name.
            this.AddMapping("dummy1"/* <> */, typeof(string));
            // shop_id is the only RowIdentifier column in this table, and it is flagged.
            this.AddMapping("shop_id"/* <*> */, typeof(RowIdentifier), true);
            this.AddMapping("user_addr_city"/* <> */, typeof(string));
            this.AddMapping("user_addr_street"/* <> */, typeof(string));
            this.AddMapping("user_addr_zip"/* <> */, typeof(string));
            this.AddMapping("user_cellphone"/* <> */, typeof(string));
            this.AddMapping("user_company"/* <> */, typeof(string));
            // The division columns, including user_devision_default as spelled, are all strings.
            // Their values are therefore stored as text even where a name says ids.
            this.AddMapping("user_devision_default"/* <> */, typeof(string));
            this.AddMapping("user_division_cluster_ids"/* <> */, typeof(string));
            this.AddMapping("user_division_ids"/* <> */, typeof(string));
            this.AddMapping("user_division_sub_ids"/* <> */, typeof(string));
            this.AddMapping("user_email"/* <> */, typeof(string));
            this.AddMapping("user_first"/* <> */, typeof(string));
            this.AddMapping("user_group"/* <> */, typeof(string));
            this.AddMapping("user_inactivity_timeout_app"/* <> */, typeof(uint));
            this.AddMapping("user_last"/* <> */, typeof(string));
            // The name and alias columns are flagged together with shop_id, mirroring the four
            // flagged name columns in account_user.
            this.AddMapping("user_name"/* <*> */, typeof(string), true);
            this.AddMapping("user_name_alias"/* <*> */, typeof(string), true);
            this.AddMapping("user_name_alias2"/* <*> */, typeof(string), true);
            this.AddMapping("user_name_alias3"/* <*> */, typeof(string), true);
            this.AddMapping("user_pass_hash"/* <> */, typeof(string));
            this.AddMapping("user_pass_hash2"/* <> */, typeof(string));
            this.AddMapping("user_pass_is_expired"/* <> */, typeof(uint));
            this.AddMapping("user_phone"/* <> */, typeof(string));
            this.AddMapping("user_pseudonym"/* <> */, typeof(string));
            this.AddMapping("user_role"/* <> */, typeof(string));
            this.AddMapping("user_team"/* <> */, typeof(string));
        }
    }
}
