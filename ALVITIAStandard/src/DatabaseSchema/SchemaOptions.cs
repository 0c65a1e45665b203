namespace ALVITIA.DatabaseSchema
{
    /// <summary>
    /// Switches of how models are handled.
    /// </summary>
    public static class SchemaOptions
    {
        /// <summary>
        /// Whether option lists built from rows carry the whole row serialised (for test tools
        /// that inspect the controls).
        /// </summary>
        public static bool SerializeObjectsIntoOptions { get; set; }
    }
}
