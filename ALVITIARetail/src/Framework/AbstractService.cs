using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

using ALVITIA.DatabaseQueries;
using ALVITIA.DatabaseSchema;
using ALVITIA.Expressions;
using ALVITIA.Standard;
using ALVITIA.Logging;

namespace ALVITIA.Framework
{
	public abstract partial class AbstractService<T>: BaseTableService<T>, INonGenericOptionCollectionSource
		where T: Model
	{
		protected AbstractService()
			: base()
		{
		}


		#region Database Connection and and Row Lookup

		protected DatabaseConnection _getDatabaseConnection()
		{
			// A persistent connection from the wrapper's database is returned, so callers must not
			// assume they own it.
			var db = Database.Of(this._wrapper);
			return db.GetPersistentConnection();
		}

		/// <summary>
		/// Gets the database connection for this table.
		/// </summary>
		/// <returns>The database connection.</returns>
		public DatabaseConnection GetDatabaseConnection()
		{
			return this._getDatabaseConnection();
		}

		/// <summary>
		/// Gets the allowed server identifiers.
		/// May include REMOTE_NETWORK_DATA.
		/// Does not include LOCAL_DATA.
		/// </summary>
		private IReadOnlyList<ServerIdentifier> _getAllowedServerIds()
		{
			IUser current_user = _wrapper.AuthenticationDetails.CurrentUser;
			// A user with is_empty set gets no servers at all.
			return
				current_user.is_empty
				? ImmutableArray<ServerIdentifier>.Empty
				: (IReadOnlyList<ServerIdentifier>)current_user.allowed_server_ids;
		}

		/// <summary>
		/// Look up a row by database identifier and server.
		/// </summary>
		protected virtual T _getById(ServerIdentifier server_id, RowIdentifier id)
		{
			// Zero is treated as "no row", so the lookup is skipped and null is returned.
			if (id == 0) {
				return null;
			}
			IReadOnlyList<T> rows = this._lookup.Lookup<T>(server_id, "id", id);
			// The lookup may return null, which also yields null here.
			return rows?.FirstOrDefault();
		}

		/// <summary>
		/// Look up a row by GUID and server.
		/// </summary>
		protected virtual IReadOnlyList<T> _getByGuid(ServerIdentifier server_id, string guid)
		{
			// A null or empty guid returns null, not an empty list.
			if (String.IsNullOrEmpty(guid)) {
				return null;
			}

			return this._lookup.Lookup<T>(server_id, "guid", guid);
		}
		
		protected void _clearCache(ServerIdentifier server_id, RowIdentifier id)
		{
			// Zero ids are never cached, so there is nothing to clear.
			if (id != 0) {
				// The id is passed as a string for the cache key, unlike _getById, which passes
				// the RowIdentifier itself.
				this._lookup.ClearCache<T>(server_id, "id", id.ToString());
			}
		}

		protected void _clearCache(ServerIdentifier server_id, string guid)
		{
			// An empty guid is passed on here, even though _getByGuid never looks it up.
			if (guid != null) {
				this._lookup.ClearCache<T>(server_id, "guid", guid);
			}
		}

		/// <summary>
		/// Gets the database query for select.
		/// </summary>
		/// <returns>The database query</returns>
		public DatabaseQuery<T> GetSelect()
		{
			return this._getSelect();
		}

		/// <summary>
		/// Gets the database query for select without the security filter.
		/// </summary>
		/// <returns>The select unfiltered.</returns>
		public DatabaseQuery<T> GetSelectUnfiltered()
		{
			return this._getSelectUnfiltered();
		}

		public override T GetById(ServerIdentifier server_id, RowIdentifier id)
		{
			return this._getById(server_id, id);
		}

		public override IReadOnlyList<T> GetByGuid(ServerIdentifier server_id, string guid)
		{
			return this._getByGuid(server_id, guid);
		}

		public void ClearCache(ServerIdentifier server_id, RowIdentifier id)
		{
			this._clearCache(server_id, id);
		}

		public void ClearCache(ServerIdentifier server_id, string guid)
		{
			this._clearCache(server_id, guid);
		}
		#endregion

		#region Override single-row getters for clarity

		public override T GetRow(string sql)
		{
			return this.GetRow<T>(q => q.Where(row => QueryPlanner.Sql(sql)));
		}

		public override T GetRow(ServerIdentifier server_id, string sql)
		{
			// server_id is compared as an int, and the raw SQL fragment is ANDed in after it.
			return this.GetRow<T>(q => q.Where(row => row.server_id == server_id && QueryPlanner.Sql(sql)));
		}

		#endregion

		#region Override multi-row getters for clarity

		public override IReadOnlyList<T> GetBy(string sql)
		{
			return this.GetBy<T>(q => q.Where(row => QueryPlanner.Sql(sql)));
		}

		public override IReadOnlyList<T> GetBy(ServerIdentifier server_id, string sql)
		{
			return this.GetBy<T>(q => q.Where(row => row.server_id == server_id && QueryPlanner.Sql(sql)));
		}

		public override IReadOnlyList<T> GetByUnfiltered(string sql)
		{
			return this.GetByUnfiltered<T>(q => q.Where(row => QueryPlanner.Sql(sql)));
		}

		public override IReadOnlyList<T> GetByUnfiltered(ServerIdentifier server_id, string sql)
		{
			return this.GetByUnfiltered<T>(q => q.Where(row => row.server_id == server_id && QueryPlanner.Sql(sql)));
		}

		#endregion

		#region Create Model

		public override T CreateModel(ServerIdentifier server_id)
		{
			ModelFactory f = Tables.GetFactory(typeof(T));
			// The factory result is cast with as, so a factory that builds a different type gives
			// null, not an exception.
			return f(TableInstance.Create(this._wrapper, server_id)) as T;
		}

		public override T CreateModel(ServerIdentifier server_id, RowIdentifier id)
		{
			ModelFactory f = Tables.GetFactory(typeof(T));
			return f(TableInstance.FromExisting(this._wrapper, server_id, id)) as T;
		}

		#endregion

		/// <summary>
		/// Returns the first candidate name that matches a mapped column property; if none matches,
		/// or the table is unknown, the given name is used unchanged.
		/// </summary>
		public override string TransformColumnNameForSql(string column_name_given)
		{
			Table table = Tables.GetTable(typeof(T));
			if (table != null) {
				ImmutableArray<string> names = ExpressionHelper.GetPropertyNamePossibilities(table, column_name_given);
				foreach (string possible_prop_name in names) {
					if (table.Columns.Values.Any(c => c.PropertyName == possible_prop_name)) {
						return possible_prop_name;
					}
				}
			}

			return column_name_given;
		}

		#region Query Functions

		/// <summary>
		/// Get a row using a custom filter.
		/// </summary>
		/// <param name="filter">The custom filter.</param>
		public T2 GetRow<T2>(Func<DatabaseQuery<T>, DatabaseQuery<T2>> filter)
		{
			// Returns the default for T2, null for reference types, when the query yields no rows.
			return filter(this._getSelect()).ExecuteQuery().FirstOrDefault();
		}


		/// <summary>
		/// Gets a row using a where expression.
		/// </summary>
		/// <param name="where">The where expression.</param>
		public T GetRow(Expression<Func<T, bool>> where)
		{
			return this.GetRow<T>(q => q.Where(@where));
		}


		/// <summary>
		/// Get table rows using a custom filter.
		/// </summary>
		/// <param name="filter">The custom filter.</param>
		public IReadOnlyList<T2> GetBy<T2>(Func<DatabaseQuery<T>, DatabaseQuery<T2>> filter)
		{
			// This cast assumes ExecuteQuery returns a list type that implements
			// IReadOnlyList<T2>.
			return (IReadOnlyList<T2>)filter(this._getSelect()).ExecuteQuery();
		}



		/// <summary>
		/// Get table rows without applying the standard filters.
		/// </summary>
		/// <param name="filter">The custom filter.</param>
		public IReadOnlyList<T2> GetByUnfiltered<T2>(Func<DatabaseQuery<T>, DatabaseQuery<T2>> filter)
		{
			return (IReadOnlyList<T2>)filter(this._getSelectUnfiltered()).ExecuteQuery();
		}


		/// <summary>
		/// Select a set of columns from the table.
		/// </summary>
		/// <param name="filter">The custom filter.</param>
		/// <param name="columns">Columns names.</param>
		public IReadOnlyList<T2> SelectFromColumns<T2>(Func<DatabaseQuery<T>, DatabaseQuery<T2>> filter, params string[] columns)
		{
			// The column restriction is applied before the filter, so the filter sees only the
			// selected columns.
			return (IReadOnlyList<T2>)filter(this._getSelect().Columns(columns)).ExecuteQuery();
		}



		/// <summary>
		/// Gets rows by a where expression.
		/// </summary>
		/// <param name="where">The where expression.</param>
		public IReadOnlyList<T> GetBy(Expression<Func<T, bool>> where)
		{
			return this.GetBy<T>(q => q.Where(@where));
		}

		/// <summary>
		/// GetBy on a worker thread, so a page can wait for the query without blocking the UI.
		/// </summary>
		public Task<IReadOnlyList<T>> GetByAsync(Expression<Func<T, bool>> where)
		{
			return Task.Run(() => GetBy(where));
		}

		/// <summary>
		/// Gets rows by a where expression on a different server.
		/// </summary>
		/// <returns>The by.</returns>
		/// <param name="server_id">Server identifier.</param>
		/// <param name="where">Where.</param>
		public IReadOnlyList<T> GetBy(ServerIdentifier server_id, Expression<Func<T, bool>> where)
		{
			// For LocalData no server_id condition is added, so rows from every server that pass
			// the default filters are returned.
			return
				server_id == ServerIdentifier.LocalData
				? this.GetBy<T>(q => q.Where(@where))
				: this.GetBy<T>(q => q.Where(row => row.server_id == server_id && @where.Evaluate(row)));
		}

		/// <summary>
		/// Get all rows in the table newest first.
		/// </summary>
		/// <param name="limit">The maximum number of rows to get.</param>
		public IReadOnlyList<T> GetAll(int limit)
		{
			// Take is applied before OrderByDescending, so whether the limit picks the newest rows
			// or an arbitrary set depends on how DatabaseQuery composes these calls; keep the
			// order unchanged unless that is known.
			return this._getSelect().Take(limit).OrderByDescending(row => row.stime).ExecuteQuery();
		}



		/// <summary>
		/// Get all rows in the table newest first.
		/// </summary>
		public override IReadOnlyList<T> GetAll()
		{
			return this._getSelect().OrderByDescending(row => row.stime).ExecuteQuery();
		}



		/// <summary>
		/// Get all rows of one server newest first (of every server for LocalData).
		/// </summary>
		public IReadOnlyList<T> GetAll(ServerIdentifier server_id)
		{
			return server_id == ServerIdentifier.LocalData
				? GetAll()
				: this._getSelect().Where(row => row.server_id == server_id).OrderByDescending(row => row.stime).ExecuteQuery();
		}

		/// <summary>
		/// Get all rows in the table newest first without the filter to only rows visible to this user.
		/// </summary>
		public override IReadOnlyList<T> GetAllUnfiltered()
		{
			return this._getSelectUnfiltered().OrderByDescending(row => row.stime).ExecuteQuery();
		}
		#endregion



		/// <summary>
		/// Execute a database query in chunks such that memory use is independent of query result size.
		/// </summary>
		/// <returns>An awaitable <see cref="Task"/>.</returns>
		/// <param name="query">Database query.</param>
		/// <param name="func">The function to execute on each row.</param>
		/// <param name="limit">The number of rows per chunk.</param>
		public async Task ForeachAsync(DatabaseQuery<T> query, Func<T, Task> func, int limit = 50)
		{
			int skip;
			// The loop has no upper bound and stops only when a chunk comes back empty, so the
			// query must return a stable order or rows can be skipped or repeated between chunks.
			// Example: limit 50 reads skip 0, 50, 100, and so on.
			for (skip = 0; ; skip += limit) {
				// Query another chunk of rows.
				IReadOnlyList<T> list = this._getChunk(query, limit, skip);
				// If limit is zero every chunk is empty, so the loop ends at once without calling
				// func.
				if (list.Count == 0)
					break;
				foreach (T row in list) {
					// An exception from one row is logged and swallowed so the rest of the rows
					// are still processed; the returned task never faults because of func.
					try {
						await func(row);
					} catch (Exception e) {
						Log.Fatal(e);
					}
				}
			}
		}


		/// <summary>
		/// Gets a single chunk of the rows.
		/// </summary>
		/// <returns>The database query results.</returns>
		/// <param name="query">Database query.</param>
		/// <param name="limit">The chunk size.</param>
		/// <param name="skip">The number of rows to skip.</param>
		private IReadOnlyList<T> _getChunk(DatabaseQuery<T> query, int limit, int skip)
		{
			return (IReadOnlyList<T>)query.Skip(skip).Take(limit).ExecuteQuery();
		}

		/// <summary>
		/// The server filter is applied before FilterNonGenericOptions, so an override only ever
		/// sees rows of that server.
		/// </summary>
		IReadOnlyList<Model> INonGenericOptionCollectionSource.GetNonGenericRows(ServerIdentifier server_id, RowIdentifier shop_id)
		{
			// Apply the default filtering, then add a filter for the specified shop:
			return
				// Select all T rows.
				this.FilterNonGenericOptions(
						// Apply the default filters:
						this._getSelect()

							// Filter by server:
							.Where(row => row.server_id == server_id)
					, server_id, shop_id)
				.ExecuteQuery()
					
				.Select(row => row as Model)
				.ToImmutableArray();
		}

		/// <summary>
		/// Nothing in this class overrides the ids variant of FilterNonGenericOptions, so the base
		/// class decides how ids narrow the rows.
		/// </summary>
		IReadOnlyList<Model> INonGenericOptionCollectionSource.GetNonGenericRows(ServerIdentifier server_id, ImmutableArray<RowIdentifier> ids)
		{
			// Look up rows by id:
			return
				// Select all T rows.
				this.FilterNonGenericOptions(
						// Apply the default filters:
						this._getSelect()

							// Filter by server:
							.Where(row => row.server_id == server_id)
					, server_id, ids)
				.ExecuteQuery()
					
				.Select(row => row as Model)
				.ToImmutableArray();
		}

		void INonGenericOptionCollectionSource.DecorateNonGenericOption(Option o, Model row)
		{
			// Rows of another model type are left undecorated rather than rejected.
			T row_t = row as T;
			if (row_t != null) {
				o["OBJECT"] = row_t;
				o["ITEM"] = new TableItem<T>(row_t);
			}
		}

		/// <summary>
		/// By default no shop filtering is done; subclasses narrow the query to the shop here.
		/// </summary>
		protected virtual DatabaseQuery<T> FilterNonGenericOptions(DatabaseQuery<T> ds, ServerIdentifier server_id, RowIdentifier shop_id)
		{
			return ds;
		}

		TableCache<T> _cached_data;
		public ITableCache<T> CachedData {
			get {
				// The filtered cache is built lazily on first access and holds at most 0xFFFF
				// (65535) rows, newest first; this lazy init has no lock.
				return this._cached_data ?? (this._cached_data = new TableCache<T>(this._wrapper, () => this.GetAll(0xFFFF)));
			}
		}
		TableCache<T> _cached_data_unfiltered;
		public ITableCache<T> CachedDataUnfiltered {
			get {
				// Unlike the filtered cache, this one loads every row with no limit.
				return this._cached_data_unfiltered ?? (this._cached_data_unfiltered = new TableCache<T>(this._wrapper, () => this.GetAllUnfiltered()));
			}
		}

		public override IReadOnlyList<T> GetAllCached()
		{
			return this.CachedData.GetAll();
		}

		public override IReadOnlyList<T> GetAllUnfilteredCached()
		{
			return this.CachedDataUnfiltered.GetAll();
		}

		public override ITableCache<T> GetTableCache()
		{
			return this.CachedData;
		}

		public override ITableCache<T> GetTableCacheUnfiltered()
		{
			return this.CachedDataUnfiltered;
		}
	}
}
