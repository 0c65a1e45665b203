namespace ALVITIA.Standard
{
    /// <summary>
    /// A row of a table, as the framework sees it.
    /// </summary>
    public interface IModel
    {
        RowIdentifier id { get; }

        ServerIdentifier server_id { get; }

        string guid { get; }

        /// <summary>
        /// 1 when the row is marked deleted.
        /// </summary>
        int is_deleted { get; }

        /// <summary>
        /// Whether a value was changed since the row was read or last saved.
        /// </summary>
        bool IsDirty { get; }

        Wrapper Wrapper { get; }

        /// <summary>
        /// This object's own number: several objects of one row (one unique key) have different ones.
        /// </summary>
        RowObjectIdentifier object_id { get; }

        /// <summary>
        /// Tells the row's listeners that the property with this name hash changed.
        /// </summary>
        void SendPropertyChanged(PropertyNameHash property_hash);

        void SendPropertyChanged(string property_name = null);

        Task SaveAsync();

        /// <summary>
        /// Loads the row's stored values and what the model works out from them.
        /// </summary>
        void Load();
    }
}
