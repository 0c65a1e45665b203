using System;

namespace ALVITIA.Standard
{
    /// <summary>
    /// Keeps the property values of rows by row key (unique_key with type_id), shared by every
    /// model object showing that row: each object registers itself (AddObject) and is told when a
    /// value of its row changes (SetPropertyValue).
    /// </summary>
    public interface ITableValueService
    {
        void AddObject(RowObjectIdentifier object_id, TableIndex type_id, RowUniqueIdentifier unique_key, IModel row);

        void RemoveObject(RowObjectIdentifier object_id, TableIndex type_id, RowUniqueIdentifier unique_key, IModel row);

        /// <summary>
        /// The stored value, or default when the row has none for the property.
        /// </summary>
        T GetPropertyValue<T>(RowObjectIdentifier object_id, TableIndex type_id, RowUniqueIdentifier unique_key, PropertyNameHash property_hash);

        /// <summary>
        /// The stored value, or the given value when the row has none for the property.
        /// </summary>
        T GetPropertyValue<T>(RowObjectIdentifier object_id, TableIndex type_id, RowUniqueIdentifier unique_key, PropertyNameHash property_hash, T value);

        void SetPropertyValue<T>(RowObjectIdentifier object_id, TableIndex type_id, RowUniqueIdentifier unique_key, PropertyNameHash property_hash, T value);

        void Lock(Action action);
    }
}
