namespace ALVITIA.DatabaseSchema
{
    /// <summary>
    /// What a model is created with: its creation mode, the wrapper it belongs to and, for rows
    /// that exist, their server and id.
    /// </summary>
    public sealed class ModelParameters
    {
        public ModelCreationMode Mode { get; set; }

        public Wrapper Wrapper { get; set; }

        public ServerIdentifier server_id { get; set; }

        public RowIdentifier id { get; set; }
    }
}
