/*
 * Declares the account_user table schema. The constructor passes the table name and
 * AccountUserModel to the base Table, then registers each column name with its CLR type through
 * AddMapping. Most columns are strings, while the inactivity timeout and the expiry column are
 * uint. Only the four account_user_name columns get the extra true argument, and they are the ones
 * marked <*> in the inline comments.
 */
using System.Collections.Immutable;
using ALVITIA.Standard;
using ALVITIA.Standard.Attributes;
using ALVITIA.DatabaseSchema;
using Newtonsoft.Json;


namespace ALVITIA.Models
{
    // tbl_table = account_user

    public sealed class AccountUserTable : Table
    {
        /// <summary>
        /// Returns false instead of the base Table's value, so any base logic keyed on
        /// UseSharedData treats this table as not using shared data.
        /// </summary>
        public override bool UseSharedData => false;
        
        public AccountUserTable() : base("account_user", typeof(AccountUserModel))
        {
            this.AddMapping("account_user_addr_city"/* <> */, typeof(string));
            this.AddMapping("account_user_addr_street"/* <> */, typeof(string));
            this.AddMapping("account_user_addr_zip"/* <> */, typeof(string));
            this.AddMapping("account_user_cellphone"/* <> */, typeof(string));
            this.AddMapping("account_user_company"/* <> */, typeof(string));
            this.AddMapping("account_user_email"/* <> */, typeof(string));
            this.AddMapping("account_user_first"/* <> */, typeof(string));
            this.AddMapping("account_user_group"/* <> */, typeof(string));
            this.AddMapping("account_user_inactivity_timeout_app"/* <> */, typeof(uint));
            this.AddMapping("account_user_last"/* <> */, typeof(string));
            // The name and its three aliases form the only flagged group here. Adding or dropping
            // the true argument changes which columns the base Table handles as flagged.
            this.AddMapping("account_user_name"/* <*> */, typeof(string), true);
            this.AddMapping("account_user_name_alias"/* <*> */, typeof(string), true);
            this.AddMapping("account_user_name_alias2"/* <*> */, typeof(string), true);
            this.AddMapping("account_user_name_alias3"/* <*> */, typeof(string), true);
            this.AddMapping("account_user_pass_hash"/* <> */, typeof(string));
            this.AddMapping("account_user_pass_hash2"/* <> */, typeof(string));
            this.AddMapping("account_user_pass_is_expired"/* <> */, typeof(uint));
            this.AddMapping("account_user_phone"/* <> */, typeof(string));
            this.AddMapping("account_user_pseudonym"/* <> */, typeof(string));
            this.AddMapping("account_user_role"/* <> */, typeof(string));
            this.AddMapping("account_user_team"/* <> */, typeof(string));
        }
    }
}
