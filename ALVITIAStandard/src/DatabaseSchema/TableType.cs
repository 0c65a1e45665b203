namespace ALVITIA.DatabaseSchema
{
    /// <summary>
    /// Names a registered table; made from its model type or its table name.
    /// </summary>
    public readonly struct TableType : IEquatable<TableType>
    {
        public TableType(string table_name)
        {
            TableName = table_name;
        }

        public string TableName { get; }

        public Type ModelType => Tables.GetModelType(TableName);

        /// <summary>
        /// True for the default value and for names no table is registered under.
        /// </summary>
        public bool IsNullOrDummyTableType() => string.IsNullOrEmpty(TableName) || ModelType == null;

        public static implicit operator TableType(string table_name) => new TableType(table_name);

        public static implicit operator TableType(Type model_type) => new TableType(Tables.GetTableName(model_type));

        public static explicit operator string(TableType table) => table.TableName;

        public bool Equals(TableType other) => TableName == other.TableName;

        public override bool Equals(object obj) => obj is TableType other && Equals(other);

        public override int GetHashCode() => TableName?.GetHashCode() ?? 0;

        public static bool operator ==(TableType a, TableType b) => a.Equals(b);

        public static bool operator !=(TableType a, TableType b) => !a.Equals(b);

        public override string ToString() => TableName ?? string.Empty;
    }
}
