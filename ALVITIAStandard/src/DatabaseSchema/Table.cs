using System.Collections.Immutable;

namespace ALVITIA.DatabaseSchema
{
    /// <summary>
    /// The mapping of one database table: its name, its model type and its columns. Each table
    /// class adds its columns with <see cref="AddMapping"/> in its constructor; the columns every
    /// table has (keys, ids, times) are mapped here.
    /// </summary>
    public abstract class Table
    {
        /// <summary>
        /// The columns every table holds besides its own: the local key, the key unique per row of
        /// a server, the row's server and id, its guid, its creation, modification,
        /// server and expiry times, and its deletion mark.
        /// </summary>
        public static readonly ImmutableArray<(string Name, Type Type)> StandardColumns = ImmutableArray.Create(
            ("primary_key", typeof(long)),
            ("unique_key", typeof(RowUniqueIdentifier)),
            ("server_id", typeof(ServerIdentifier)),
            ("id", typeof(RowIdentifier)),
            ("guid", typeof(string)),
            ("ctime", typeof(UnixTimestamp)),
            ("mtime", typeof(UnixTimestamp)),
            ("stime", typeof(UnixTimestamp)),
            ("etime", typeof(UnixTimestamp)),
            ("in_app", typeof(uint)),
            ("is_deleted", typeof(int)));

        private readonly Dictionary<long, Column> _columns = new Dictionary<long, Column>();
        private readonly List<Column> _ordered_columns = new List<Column>();

        /// <summary>
        /// (Some table classes name the arguments: <c>base(name: ..., modelType: ...)</c>.)
        /// </summary>
        protected Table(string name, Type modelType)
        {
            TableName = name ?? throw new ArgumentNullException(nameof(name));
            ModelType = modelType ?? throw new ArgumentNullException(nameof(modelType));
            foreach (var (column, type) in StandardColumns)
            {
                AddMapping(column, type, is_indexed: column == "id" || column == "guid" || column == "unique_key");
            }
        }

        public string TableName { get; }

        public Type ModelType { get; }

        /// <summary>
        /// Whether the table's rows are shared between the users of a device.
        /// </summary>
        public virtual bool UseSharedData => true;

        /// <summary>
        /// The mapped columns by the hash of their name (see <see cref="PropertyNameHashing"/>).
        /// </summary>
        public IReadOnlyDictionary<long, Column> Columns => _columns;

        /// <summary>
        /// The mapped columns in the order they were added, the standard columns first.
        /// </summary>
        public IReadOnlyList<Column> OrderedColumns => _ordered_columns;

        /// <summary>
        /// Maps a column. <paramref name="is_indexed"/> (or <paramref name="hasIndex"/>, the same
        /// flag under the name some tables use) gives the column an index.
        /// </summary>
        protected void AddMapping(string column_name, Type type, bool is_indexed = false, bool isUnique = false, bool isNullAllowed = false, bool mustBeCoveredByServerQueryResult = false, bool hasIndex = false)
        {
            var column = new Column(column_name, type, is_indexed || hasIndex || isUnique, isUnique, isNullAllowed, mustBeCoveredByServerQueryResult);
            if (_columns.TryGetValue(column.NameHash, out var existing))
            {
                _ordered_columns.Remove(existing);
            }
            _columns[column.NameHash] = column;
            _ordered_columns.Add(column);
        }

        public Column GetColumn(string column_name)
        {
            return _columns.TryGetValue(PropertyNameHashing.Compute(column_name), out var column) ? column : null;
        }

        public static string ToLabelLong(Model model, string null_text = "") => model.ToLabelLong(null_text);

        public static ALVITIA.Forms.Option ToOptionLong(Model model) => model.ToOptionLong();

        public static ALVITIA.Forms.Option ToOptionShort(Model model) => model.ToOptionShort();

        public static string ToLabelShort(Model model, string null_text = "") => model.ToLabelShort(null_text);

        /// <summary>
        /// The table as the server's download-stream takes it: its name and its columns.
        /// </summary>
        public void WriteJson(Newtonsoft.Json.JsonWriter json)
        {
            json.WriteStartObject();
            json.WritePropertyName("table_name");
            json.WriteValue(TableName);
            json.WritePropertyName("columns");
            json.WriteStartArray();
            foreach (var column in OrderedColumns)
                json.WriteValue(column.Name);
            json.WriteEndArray();
            json.WriteEndObject();
        }

        public override string ToString() => TableName;
    }
}
