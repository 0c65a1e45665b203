namespace ALVITIA.Standard
{
    public sealed class ServerSpecificUser : IServerSpecificUser
    {
        public ServerIdentifier server_id { get; set; }
        public RowIdentifier user_id { get; set; }
        public string user_guid { get; set; } = string.Empty;
        public EquatableList<string> user_roles { get; set; } = new EquatableList<string>();
        public EquatableList<string> user_companies { get; set; } = new EquatableList<string>();
        public EquatableList<string> user_names { get; set; } = new EquatableList<string>();
        public EquatableList<string> user_pass_hashes { get; set; } = new EquatableList<string>();
        public string user_email { get; set; } = string.Empty;
        public string user_cellphone { get; set; } = string.Empty;
        public string user_phone { get; set; } = string.Empty;
        public string user_first { get; set; } = string.Empty;
        public string user_last { get; set; } = string.Empty;
        public string user_pseudonym { get; set; } = string.Empty;
        public EquatableList<string> user_groups { get; set; } = new EquatableList<string>();
        public EquatableList<string> user_teams { get; set; } = new EquatableList<string>();
        public string user_addr_street { get; set; } = string.Empty;
        public string user_addr_zip { get; set; } = string.Empty;
        public string user_addr_city { get; set; } = string.Empty;
        public EquatableList<RowIdentifier> user_division_cluster_ids { get; set; } = new EquatableList<RowIdentifier>();
        public EquatableList<RowIdentifier> user_division_ids { get; set; } = new EquatableList<RowIdentifier>();
        public EquatableList<RowIdentifier> user_division_sub_ids { get; set; } = new EquatableList<RowIdentifier>();
        public uint user_inactivity_timeout_app { get; set; }
    }
}
