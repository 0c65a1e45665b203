using System.Collections.Generic;
using System.Linq;
using ALVITIA.DatabaseQueries;
using ALVITIA.Framework;
using ALVITIA.Standard;

namespace ALVITIA.DatabaseSchema
{
    /// <summary>
    /// Base of the services of a table.
    /// </summary>
    public abstract class BaseTableService : BaseService
    {
        public Wrapper Wrapper => _wrapper;
    }

    /// <summary>
    /// Base of the service of the table of <typeparamref name="T"/>: queries on the app's
    /// database, the lookup helper of the service, and the row getters each table service
    /// answers (see AbstractService).
    /// </summary>
    public abstract class BaseTableService<T> : BaseTableService, INonGenericBaseTableService
        where T : Model
    {
        private ITableLookupHelper _lookup_helper;

        protected ITableLookupHelper _lookup => _lookup_helper ??= _wrapper.Get<ITableLookupService>().CreateLookupHelper(this);

        /// <summary>
        /// How rows of this table are looked up; by id and guid unless a service says otherwise.
        /// </summary>
        public virtual LookupMode LookupMode => LookupMode.ByIdAndGuid;

        /// <summary>
        /// The query of the rows this service shows; services narrow it with their filters.
        /// </summary>
        protected virtual DatabaseQuery<T> _getSelect() => _getSelectUnfiltered();

        /// <summary>
        /// The query of all rows of the table.
        /// </summary>
        protected virtual DatabaseQuery<T> _getSelectUnfiltered() => Database.Of(_wrapper).GetPersistentConnection().GetTableQuery<T>();

        public abstract T GetById(ServerIdentifier server_id, RowIdentifier id);

        /// <summary>
        /// The same with the id as a number (ids parsed from text).
        /// </summary>
        public T GetById(ServerIdentifier server_id, long id) => GetById(server_id, (RowIdentifier)id);

        /// <summary>
        /// Narrows the option rows to the given ids.
        /// </summary>
        protected virtual DatabaseQuery<T> FilterNonGenericOptions(DatabaseQuery<T> ds, ServerIdentifier server_id, System.Collections.Immutable.ImmutableArray<RowIdentifier> ids)
        {
            var id_list = ids.IsDefault ? new List<RowIdentifier>() : ids.ToList();
            return ds.Where(row => id_list.Contains(row.id));
        }
        public abstract IReadOnlyList<T> GetByGuid(ServerIdentifier server_id, string guid);
        public abstract T GetRow(string sql);
        public abstract T GetRow(ServerIdentifier server_id, string sql);
        public abstract IReadOnlyList<T> GetBy(string sql);
        public abstract IReadOnlyList<T> GetBy(ServerIdentifier server_id, string sql);
        public abstract IReadOnlyList<T> GetByUnfiltered(string sql);
        public abstract IReadOnlyList<T> GetByUnfiltered(ServerIdentifier server_id, string sql);
        public abstract T CreateModel(ServerIdentifier server_id);
        public abstract T CreateModel(ServerIdentifier server_id, RowIdentifier id);
        public abstract string TransformColumnNameForSql(string column_name_given);
        public abstract IReadOnlyList<T> GetAll();
        public abstract IReadOnlyList<T> GetAllUnfiltered();
        public abstract IReadOnlyList<T> GetAllCached();
        public abstract IReadOnlyList<T> GetAllUnfilteredCached();
        public abstract ITableCache<T> GetTableCache();
        public abstract ITableCache<T> GetTableCacheUnfiltered();

        Model INonGenericBaseTableService.GetById(ServerIdentifier server_id, RowIdentifier id) => GetById(server_id, id);
        IReadOnlyList<Model> INonGenericBaseTableService.GetByGuid(ServerIdentifier server_id, string guid) => GetByGuid(server_id, guid);
        Model INonGenericBaseTableService.GetRow(string sql) => GetRow(sql);
        IReadOnlyList<Model> INonGenericBaseTableService.GetBy(string sql) => GetBy(sql);
        IReadOnlyList<Model> INonGenericBaseTableService.GetByUnfiltered(string sql) => GetByUnfiltered(sql);
        Model INonGenericBaseTableService.CreateModel(ServerIdentifier server_id) => CreateModel(server_id);
        ITableCache INonGenericBaseTableService.GetTableCacheUnfiltered() => GetTableCacheUnfiltered();
    }
}
