namespace ALVITIA.DatabaseSchema
{
    /// <summary>
    /// Maps the .NET types of mapped columns, and the type names of schema declarations, to SQLite
    /// column types.
    /// </summary>
    public static class SqlTypes
    {
        public static string ToSqlType(Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (type == typeof(string))
            {
                return "TEXT";
            }
            if (type == typeof(double) || type == typeof(float) || type == typeof(decimal))
            {
                return "REAL";
            }
            if (type == typeof(byte[]))
            {
                return "BLOB";
            }
            // Integers, enums, bools and the identifier and timestamp structs are stored as
            // integers.
            return "INTEGER";
        }

        /// <summary>
        /// For the type names used in schema declarations ("string", "uint", "long?",
        /// "UnixTimestamp", "RowIdentifier", "double", ...).
        /// </summary>
        public static string ToSqlType(string type_name)
        {
            switch ((type_name ?? "string").TrimEnd('?', '!'))
            {
                case "string":
                    return "TEXT";
                case "double":
                case "float":
                case "decimal":
                    return "REAL";
                case "byte[]":
                    return "BLOB";
                default:
                    return "INTEGER";
            }
        }
    }
}
