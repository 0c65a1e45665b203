using System.ComponentModel;
using System.Runtime.CompilerServices;
using ALVITIA.SQLite;
using Newtonsoft.Json;

namespace ALVITIA.DatabaseSchema
{
    /// <summary>
    /// A row of a table. The generated model properties keep their values in this row under the
    /// hash of their column name (see <see cref="PropertyNameHashing"/>), so the database layer can
    /// read and write every mapped column without reflection.
    /// </summary>
    public abstract class Model : IModel, INotifyPropertyChanged, IComparable
    {
        /// <summary>
        /// Rows created on the device get ids from here up to <see cref="MAX_QUEUE_ID_TRANSLATE"/>
        /// until the server has given them their own, which are always below.
        /// </summary>
        public const RowIdentifier OFFSET_QUEUE_ID_TRANSLATE = (RowIdentifier)(1L << 40);
        public const RowIdentifier MAX_QUEUE_ID_TRANSLATE = (RowIdentifier)(1L << 52);

        private static readonly Random _random = new Random();
        private readonly Dictionary<long, object> _values = new Dictionary<long, object>();
        private readonly object _values_lock = new object();

        protected Model(ModelParameters parameters)
        {
            parameters ??= new ModelParameters();
            Wrapper = parameters.Wrapper;
            CreationMode = parameters.Mode;
            server_id = parameters.server_id;
            id = parameters.id;
            // A new row gets a temporary id in the queue range and its guid at once, so it can be
            // referenced before the server knows it; made in the app, it is meant for the app.
            if (CreationMode == ModelCreationMode.Create && id == 0)
            {
                lock (_random)
                {
                    id = (RowIdentifier)_random.NextInt64((long)OFFSET_QUEUE_ID_TRANSLATE, (long)MAX_QUEUE_ID_TRANSLATE);
                }
                guid = Guid.NewGuid().ToString();
                in_app = 1;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The table this row belongs to.
        /// </summary>
        [JsonIgnore]
        public abstract Table Table { get; }

        [JsonIgnore]
        public Wrapper Wrapper { get; set; }

        [JsonIgnore]
        protected Wrapper _wrapper => Wrapper;

        [JsonIgnore]
        public ModelCreationMode CreationMode { get; set; }

        /// <summary>
        /// Whether the row has been written to or read from the local table.
        /// </summary>
        [JsonIgnore]
        public bool IsSavedLocally { get; set; }

        [JsonIgnore]
        public long primary_key { get => GetPropertyValue<long>(nameof(primary_key)); set => SetPropertyValue(nameof(primary_key), value); }

        /// <summary>
        /// A row is unique per server and id: id * 100 + server_id, as the server sends it.
        /// </summary>
        [JsonIgnore]
        public RowUniqueIdentifier unique_key => (RowUniqueIdentifier)((long)id * 100 + (long)server_id);

        [JsonProperty("server_id")]
        public ServerIdentifier server_id { get => GetPropertyValue<ServerIdentifier>(nameof(server_id)); set => SetPropertyValue(nameof(server_id), value); }

        [JsonProperty("id")]
        public RowIdentifier id { get => GetPropertyValue<RowIdentifier>(nameof(id)); set => SetPropertyValue(nameof(id), value); }

        [JsonProperty("guid")]
        public string guid { get => GetPropertyValue<string>(nameof(guid)); set => SetPropertyValue(nameof(guid), value); }

        [JsonProperty("ctime")]
        public UnixTimestamp ctime { get => GetPropertyValue<UnixTimestamp>(nameof(ctime)); set => SetPropertyValue(nameof(ctime), value); }

        [JsonProperty("mtime")]
        public UnixTimestamp mtime { get => GetPropertyValue<UnixTimestamp>(nameof(mtime)); set => SetPropertyValue(nameof(mtime), value); }

        /// <summary>
        /// 1 marks a row as deleted (the server then removes it); 0 is a live row.
        /// </summary>
        [JsonProperty("is_deleted")]
        public int is_deleted { get => GetPropertyValue<int>(nameof(is_deleted)); set => SetPropertyValue(nameof(is_deleted), value); }

        /// <summary>
        /// Whether a property value was changed since the row was read or last saved.
        /// </summary>
        [JsonIgnore]
        public bool IsDirty { get; private set; }

        [JsonProperty("stime")]
        public UnixTimestamp stime { get => GetPropertyValue<UnixTimestamp>(nameof(stime)); set => SetPropertyValue(nameof(stime), value); }

        /// <summary>
        /// 1 when the row is meant for the app (the services and select lists show only those).
        /// </summary>
        [JsonProperty("in_app")]
        public uint in_app { get => GetPropertyValue<uint>(nameof(in_app)); set => SetPropertyValue(nameof(in_app), value); }

        public T GetPropertyValue<T>(long name_hash)
        {
            return GetPropertyValue<T>(name_hash, default(T));
        }

        public T GetPropertyValue<T>(long name_hash, T default_value)
        {
            object value;
            lock (_values_lock)
            {
                if (!_values.TryGetValue(name_hash, out value))
                {
                    return default_value;
                }
            }
            if (value is T typed)
            {
                return typed;
            }
            return value == null ? default_value : (T)SqlValues.FromSql(value, typeof(T));
        }

        /// <summary>
        /// Every stored property value as text (its SQL form), by property name hash.
        /// </summary>
        public IReadOnlyList<(PropertyNameHash, string)> GetData()
        {
            lock (_values_lock)
            {
                return _values
                    .Select(pair => ((PropertyNameHash)pair.Key, (string)SqlValues.FromSql(SqlValues.ToSql(pair.Value), typeof(string))))
                    .ToList();
            }
        }

        public T GetPropertyValue<T>(PropertyNameHash name_hash) => GetPropertyValue<T>((long)name_hash);

        public void SetPropertyValue<T>(PropertyNameHash name_hash, T value) => SetPropertyValue((long)name_hash, value);

        /// <summary>
        /// Hashes written as unsigned literals (10413478094782471501) are the same keys.
        /// </summary>
        public T GetPropertyValue<T>(ulong name_hash) => GetPropertyValue<T>(unchecked((long)name_hash));

        public void SetPropertyValue<T>(ulong name_hash, T value) => SetPropertyValue(unchecked((long)name_hash), value);

        /// <summary>
        /// The value under a property name; without one, under the calling property's own name.
        /// </summary>
        public T GetPropertyValue<T>([CallerMemberName] string name = null) => GetPropertyValue<T>(PropertyNameHashing.Compute(name));

        public T GetPropertyValue<T>(string name, T default_value) => GetPropertyValue<T>(PropertyNameHashing.Compute(name), default_value);

        public void SetPropertyValue<T>(long name_hash, T value)
        {
            bool changed;
            lock (_values_lock)
            {
                changed = !_values.TryGetValue(name_hash, out var old) || !Equals(old, value);
                _values[name_hash] = value;
            }
            if (changed)
            {
                IsDirty = true;
            }
            if (changed && PropertyChanged != null && Table?.Columns.TryGetValue(name_hash, out var column) == true)
            {
                SendPropertyChanged(column.PropertyName);
            }
        }

        public void SetPropertyValue<T>(string name, T value) => SetPropertyValue(PropertyNameHashing.Compute(name), value);

        /// <summary>
        /// Sets the value under the calling property's own name.
        /// </summary>
        public void SetPropertyValue(object value, [CallerMemberName] string name = null) => SetPropertyValue(PropertyNameHashing.Compute(name), value);

        /// <summary>
        /// Whether the row holds a value (null included) under the name.
        /// </summary>
        public bool HasPropertyValue(long name_hash)
        {
            lock (_values_lock)
            {
                return _values.ContainsKey(name_hash);
            }
        }

        /// <summary>
        /// The value of a mapped column as it is written to the table; without one, the column's
        /// <see cref="Column.DefaultValue"/>, as the typed getters read it.
        /// </summary>
        public object GetColumnValue(Column column)
        {
            if (column.Name == nameof(unique_key))
            {
                return unique_key;
            }
            lock (_values_lock)
            {
                if (_values.TryGetValue(column.NameHash, out var value) && value != null)
                {
                    return value;
                }
            }
            return column.DefaultValue;
        }

        /// <summary>
        /// Sets a mapped column from a value read from the table, converted to the column's type.
        /// </summary>
        public void SetColumnValue(Column column, object sql_value)
        {
            if (column.Name == nameof(unique_key))
            {
                return;
            }
            var value = SqlValues.FromSql(sql_value, column.Type);
            lock (_values_lock)
            {
                _values[column.NameHash] = value;
            }
        }

        public void SendPropertyChanged([CallerMemberName] string property_name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(property_name));
        }

        public void SendPropertyChanged(PropertyNameHash property_hash)
        {
            if (Table?.Columns.TryGetValue((long)property_hash, out var column) == true)
            {
                SendPropertyChanged(column.PropertyName);
            }
        }

        private static long _last_object_id;

        [JsonIgnore]
        public RowObjectIdentifier object_id { get; } = (RowObjectIdentifier)System.Threading.Interlocked.Increment(ref _last_object_id);

        /// <summary>
        /// The server the row belongs to, or null when the wrapper knows no server of its
        /// server_id.
        /// </summary>
        public Server GetServer()
        {
            var server_id = this.server_id;
            return Wrapper?.Get<ServerService>().GetAll().FirstOrDefault(s => s.ServerId == server_id);
        }

        /// <summary>
        /// Loads the stored values of the row (by its server and id, through its table service)
        /// into the columns this model holds no value for; rows read from the table have theirs
        /// already. Models override it to work out values from the loaded columns.
        /// </summary>
        public virtual void Load()
        {
            if (IsSavedLocally || id == 0 || Wrapper == null)
            {
                return;
            }
            var service = Tables.GetService(GetType())?.Invoke(Wrapper) as INonGenericBaseTableService;
            if (service?.GetById(server_id, id) is Model stored && !ReferenceEquals(stored, this))
            {
                foreach (var column in Table.OrderedColumns)
                {
                    if (!HasPropertyValue(column.NameHash) && stored.HasPropertyValue(column.NameHash))
                    {
                        lock (_values_lock)
                        {
                            _values[column.NameHash] = stored.GetColumnValue(column);
                        }
                    }
                }
                IsSavedLocally = true;
            }
        }

        /// <summary>
        /// The row of <typeparamref name="TModel"/> with the given id on this row's server, found
        /// through its table service; empty for id 0 or no such row.
        /// </summary>
        public IReadOnlyList<TModel> GetRelated<TModel>(RowIdentifier related_id)
            where TModel : Model
        {
            if (related_id == RowIdentifier.Zero)
            {
                return System.Collections.Immutable.ImmutableArray<TModel>.Empty;
            }
            var service = Tables.GetService(typeof(TModel))?.Invoke(Wrapper) as INonGenericBaseTableService
                ?? throw new InvalidOperationException($"No table service for {typeof(TModel).Name}.");
            return service.GetById(server_id, related_id) is TModel row
                ? System.Collections.Immutable.ImmutableArray.Create(row)
                : System.Collections.Immutable.ImmutableArray<TModel>.Empty;
        }

        /// <summary>
        /// Saves the row through the wrapper's table save service, which stores it in its table
        /// and queues it for the server; the model's OnSaving hooks run before, its OnSaved hooks
        /// after.
        /// </summary>
        public async Task SaveAsync()
        {
            var service = Wrapper?.Get<ITableSaveService>() ?? throw new InvalidOperationException($"{GetType().Name}: no wrapper or no {nameof(ITableSaveService)} to save with.");
            OnSaving();
            await OnSavingAsync();
            await service.SaveAsync(this);
            IsDirty = false;
            OnSaved();
            await OnSavedAsync();
        }

        /// <summary>
        /// Hooks around <see cref="SaveAsync"/> for models that complete or check their values
        /// before they are stored, or act on them after.
        /// </summary>
        public virtual void OnSaving()
        {
        }

        public virtual Task OnSavingAsync() => Task.CompletedTask;

        public virtual void OnSaved()
        {
        }

        public virtual Task OnSavedAsync() => Task.CompletedTask;

        /// <summary>
        /// Readies a list entry that shows this row: models put what their cell shows into the
        /// item's parameters (<see cref="ALVITIA.Forms.Item.SetParam{T}(T)"/>), so the cell need
        /// not compute it on the UI thread.
        /// </summary>
        public Task PreloadAsync(ALVITIA.Forms.Item item) => _preloadAsync(item);

        protected virtual Task _preloadAsync(ALVITIA.Forms.Item item) => Task.CompletedTask;

        /// <summary>
        /// The row's names for people: long (lists, details), short (headers), and the text it is
        /// found by in searches. Models give their own; by default the table and the id.
        /// </summary>
        protected virtual string _getDisplayNameLong() => $"{Table?.TableName} #{(long)id}";

        protected virtual string _getDisplayNameShort() => _getDisplayNameLong();

        protected virtual string _getSearchLabel() => _getDisplayNameLong();

        [JsonIgnore]
        public string DisplayNameLong => _getDisplayNameLong();

        [JsonIgnore]
        public string DisplayNameShort => _getDisplayNameShort();

        [JsonIgnore]
        public string SearchLabel => _getSearchLabel();

        /// <summary>
        /// The record as a select box choice: its id as key, its short display name as title.
        /// </summary>
        public virtual ALVITIA.Forms.Option ToOption() => ALVITIA.Forms.Option.From((OptionKey)id, DisplayNameShort);

        /// <summary>
        /// Rows sort by server, then by id.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj is not Model other)
            {
                return obj == null ? 1 : throw new ArgumentException($"A {GetType().Name} compares only with models.", nameof(obj));
            }
            var by_server = ((long)server_id).CompareTo((long)other.server_id);
            return by_server != 0 ? by_server : ((long)id).CompareTo((long)other.id);
        }

        /// <summary>
        /// Saves the row and waits until it is stored.
        /// </summary>
        public void Save()
        {
            Task.Run(SaveAsync).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Called once the row's save has been queued for the server; rows that keep files next to
        /// them move those here.
        /// </summary>
        public virtual void HandleQueued(ModelQueuedEventArgs e)
        {
        }

        public override string ToString() => $"[{GetType().Name}: server_id={(long)server_id}, id={(long)id}]";
    }

    /// <summary>
    /// A row of the table <typeparamref name="TTable"/>.
    /// </summary>
    public abstract class Model<TTable> : Model
        where TTable : Table, new()
    {
        protected Model(ModelParameters parameters) : base(parameters)
        {
        }

        [JsonIgnore]
        public override Table Table => TableFactory<TTable>.StaticInstance;
    }
}
