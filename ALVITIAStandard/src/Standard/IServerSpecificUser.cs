namespace ALVITIA.Standard
{
    /// <summary>
    /// What one server knows about a user.
    /// </summary>
    public interface IServerSpecificUser
    {
        ServerIdentifier server_id { get; }
        RowIdentifier user_id { get; }
        string user_guid { get; }
        EquatableList<string> user_roles { get; }
        EquatableList<string> user_companies { get; }
        EquatableList<string> user_names { get; }
        EquatableList<string> user_pass_hashes { get; }
        string user_email { get; }
        string user_cellphone { get; }
        string user_phone { get; }
        string user_first { get; }
        string user_last { get; }
        string user_pseudonym { get; }
        EquatableList<string> user_groups { get; }
        EquatableList<string> user_teams { get; }
        string user_addr_street { get; }
        string user_addr_zip { get; }
        string user_addr_city { get; }
        EquatableList<RowIdentifier> user_division_cluster_ids { get; }
        EquatableList<RowIdentifier> user_division_ids { get; }
        EquatableList<RowIdentifier> user_division_sub_ids { get; }
        uint user_inactivity_timeout_app { get; }
    }
}
