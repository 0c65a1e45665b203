namespace ALVITIA.DatabaseSchema
{
    /// <summary>
    /// One mapped column of a <see cref="Table"/>: its name (which is also the name of the model
    /// property), its .NET type and how it is indexed.
    /// </summary>
    public sealed class Column
    {
        public Column(string name, Type type, bool is_indexed, bool is_unique, bool is_null_allowed, bool must_be_covered_by_server_query_result)
        {
            Name = name;
            Type = type;
            IsIndexed = is_indexed;
            IsUnique = is_unique;
            IsNullAllowed = is_null_allowed || Nullable.GetUnderlyingType(type) != null;
            MustBeCoveredByServerQueryResult = must_be_covered_by_server_query_result;
            NameHash = PropertyNameHashing.Compute(name);
        }

        public string Name { get; }

        /// <summary>
        /// The model property that holds the column: columns are mapped by their own name.
        /// </summary>
        public string PropertyName => Name;

        public long NameHash { get; }

        public long PropertyHash => NameHash;

        public Type Type { get; }

        /// <summary>
        /// The type of the model property that holds the column.
        /// </summary>
        public Type ClassPropertyType => Type;

        public bool IsIndexed { get; }

        public bool IsUnique { get; }

        public bool IsNullAllowed { get; }

        /// <summary>
        /// What the column holds when the row has no value: null for text and for columns mapped
        /// with isNullAllowed (or of a nullable type), else the type's default (0).
        /// </summary>
        public object DefaultValue => IsNullAllowed || !Type.IsValueType ? null : Activator.CreateInstance(Type);

        public bool MustBeCoveredByServerQueryResult { get; }

        /// <summary>
        /// The column's part of a CREATE TABLE statement, e.g. <c>"shop_name" TEXT</c>.
        /// </summary>
        public string ColumnDefinition => $"\"{Name}\" {SqlTypes.ToSqlType(Type)}";
    }
}
