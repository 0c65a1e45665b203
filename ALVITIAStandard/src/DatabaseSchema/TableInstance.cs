namespace ALVITIA.DatabaseSchema
{
    /// <summary>
    /// The creation parameters for the two ways a service makes a model of its table.
    /// </summary>
    public static class TableInstance
    {
        /// <summary>
        /// A new row of the given server; it gets its id when it is saved.
        /// </summary>
        public static ModelParameters Create(Wrapper wrapper, ServerIdentifier server_id)
        {
            return new ModelParameters { Mode = ModelCreationMode.Create, Wrapper = wrapper, server_id = server_id };
        }

        /// <summary>
        /// The row with the given server and id, to be filled and saved over the stored one.
        /// </summary>
        public static ModelParameters FromExisting(Wrapper wrapper, ServerIdentifier server_id, RowIdentifier id)
        {
            return new ModelParameters { Mode = ModelCreationMode.Upsert, Wrapper = wrapper, server_id = server_id, id = id };
        }
    }
}
