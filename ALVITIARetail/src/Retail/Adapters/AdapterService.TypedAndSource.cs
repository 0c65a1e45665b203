/*
 * Routes typed create, update and query calls for one model type to an AdapterSource, which does
 * the actual storage work and keeps one cached service per service type. Each
 * AdapterService<TModel> method first checks that a source is set. Without one it logs a fatal
 * message and returns null or an empty list instead of throwing. When a source is set, the service
 * passes itself along so the source can read the service's table details. GetService builds
 * missing services by reflection, passing the source as the only constructor argument, and stores
 * each new instance for later lookups.
 */
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using ALVITIA.DatabaseSchema;
using ALVITIA.Standard;

namespace ALVITIA.Retail.Adapters
{
    public abstract class AdapterService<TModel> : AdapterService where TModel : Model
    {
        protected AdapterService(AdapterSource source) : base(source, typeof(TModel))
        {
        }

        /// <summary>
        /// Lets callers holding only the base Model type reach the typed Update. A null row or a
        /// row of another model type fails the type test and yields null; the null-conditional
        /// keeps the log message from throwing on a null row.
        /// </summary>
        public override Model Update(Model row)
        {
            if (row is TModel)
                return Update(row as TModel);

            Log.Fatal("Failed to update to web, wrong type: " + row?.GetType().Name + " is not a " + typeof(TModel).Name + "!");

            return null;
        }

        /// <summary>
        /// Asks the source to insert a row for the given server without passing any row data, and
        /// returns whatever model the source produces, or null when no source is set.
        /// </summary>
        public TModel Create(ServerIdentifier server_id)
        {
            if (Source == null)
            {
                Log.Fatal($"Failed to create from web, no source is set on {this}!");
                return null;
            }

            return Source.Insert<TModel>(server_id, this);
        }

        public TModel Update(TModel row)
        {
            if (Source == null)
            {
                Log.Fatal($"Failed to create from web, no source is set on {this}!");
                return null;
            }

            // The target server comes from the row's own server_id, so a row loaded from one
            // server is written back to that same server.
            return Source.Update(row.server_id, this, row);
        }

        /// <summary>
        /// The caller's filter_func fills a fresh dictionary. When filter_func is null, the source
        /// receives an empty but non-null filter. raw defaults to true.
        /// </summary>
        public IReadOnlyList<TModel> GetBy(ServerIdentifier server_id, System.Action<Dictionary<string, string>> filter_func = null, bool raw = true)
        {
            if (Source == null)
            {
                Log.Fatal($"Failed to select from web, no source is set on {this}!");
                return ImmutableArray<TModel>.Empty;
            }

            var filter = new Dictionary<string, string>();
            filter_func?.Invoke(filter);

            return Source.GetBy(server_id, this, filter, raw);
        }

        public TModel GetById(ServerIdentifier server_id, RowIdentifier id)
        {
            if (Source == null)
            {
                Log.Fatal($"Failed to select from web, no source is set on {this}!");
                return null;
            }

            // Always requests raw results and keeps only the first row the source returns, or null
            // when it returns none, even if several rows come back.
            return Source.GetById(server_id, this, id, true).FirstOrDefault();
        }
    }

    public abstract class AdapterSource
    {
        protected readonly Wrapper _wrapper;
        public Wrapper Wrapper => _wrapper;

        /// <summary>
        /// Cache keyed by the requested service type, so repeated GetService calls for the same
        /// type on this source return the same instance.
        /// </summary>
        private Dictionary<System.Type, object> _services = new Dictionary<System.Type, object>();


        protected AdapterSource(Wrapper wrapper)
        {
            _wrapper = wrapper;
        }

        public TBaseService GetService<TBaseService>() where TBaseService : AdapterService
        {
            var base_service_type = typeof(TBaseService);

            if (_services.TryGetValue(base_service_type, out var base_service))
            {
                if (base_service is TBaseService typed)
                    return typed;
            }

            // Activator.CreateInstance with these arguments needs a public constructor whose
            // parameter accepts this source; a service type without one makes this call throw.
            var new_service = (TBaseService)System.Activator.CreateInstance(typeof(TBaseService), this);
            _services[base_service_type] = new_service;
            return new_service;
        }

        /// <summary>
        /// Each abstract operation receives the calling service so an implementation can read its
        /// table metadata and attach it to the rows it returns.
        /// </summary>
        public abstract TBaseModel Insert<TBaseModel>(ServerIdentifier server_id, AdapterService<TBaseModel> service) where TBaseModel : Model;
        public abstract TBaseModel Update<TBaseModel>(ServerIdentifier server_id, AdapterService<TBaseModel> service, TBaseModel row) where TBaseModel : Model;
        public abstract IReadOnlyList<TBaseModel> GetBy<TBaseModel>(ServerIdentifier server_id, AdapterService<TBaseModel> service, IReadOnlyDictionary<string, string> filter, bool raw) where TBaseModel : Model;
        public abstract IReadOnlyList<TBaseModel> GetById<TBaseModel>(ServerIdentifier server_id, AdapterService<TBaseModel> service, RowIdentifier id, bool raw) where TBaseModel : Model;
    }
}
