/*
 * Implements the adapter source over HTTP. Insert and Update hand off to _write with a WriteType.
 * GetBy and GetById loop over every server known to ServerService, treat a server_id of 0 as
 * meaning all servers, and concatenate the rows from each server in turn. Each per-server read
 * skips tables the server lists as unsynchronized. Otherwise it posts a database-read request,
 * decompresses and parses the gzip JSON reply into models, and binds each row to the wrapper and
 * the calling service before loading it. Errors are logged rather than thrown, so callers receive
 * whatever rows were collected, possibly none.
 */
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using ALVITIA.Framework;
using ALVITIA.Network.Http;
using ALVITIA.Standard;
using Newtonsoft.Json;
using ALVITIA.DatabaseSchema;

namespace ALVITIA.Retail.Adapters
{
    public partial class WebSource : AdapterSource
    {
        /// <summary>
        /// Write response envelope, mapped from JSON keys; Row carries the stored model on success.
        /// </summary>
        public sealed class DatabaseWriteResponse<T>
        {
            [JsonProperty("result")]
            public string Result { get; set; }

            [JsonProperty("message")]
            public string ErrorMessage { get; set; }

            [JsonProperty("stacktrace")]
            public string ErrorStacktrace { get; set; }

            [JsonProperty("sql")]
            public string DebugSql { get; set; }

            [JsonProperty("row")]
            public T Row { get; set; }

            /// <summary>
            /// A "success" result that arrives without a row still counts as a failure.
            /// </summary>
            [JsonIgnore]
            public bool IsSuccess => Result == "success" && (Row != null);
        }

        /// <summary>
        /// Read response envelope; the rows list is deserialized directly into TModel instances.
        /// </summary>
        public sealed class DatabaseReadResponse<T>
        {
            [JsonProperty("result")]
            public string Result { get; set; }

            [JsonProperty("message")]
            public string ErrorMessage { get; set; }

            [JsonProperty("stacktrace")]
            public string ErrorStacktrace { get; set; }

            [JsonProperty("sql")]
            public string DebugSql { get; set; }

            [JsonProperty("rows")]
            public List<T> Rows { get; set; }

            /// <summary>
            /// A missing rows list counts as failure, while an empty list with a "success" result
            /// counts as success and yields no rows.
            /// </summary>
            [JsonIgnore]
            public bool IsSuccess => Result == "success" && (Rows != null);
        }

        /// <summary>
        /// INSERT is used by Insert, which sends no row; UPDATE_OR_INSERT is used by Update with
        /// the given row.
        /// </summary>
        public enum WriteType
        {
            INSERT,
            UPDATE_OR_INSERT,
        }

        public WebSource(Wrapper wrapper) : base(wrapper)
        {
        }

        public override TModel Insert<TModel>(ServerIdentifier server_id, AdapterService<TModel> service)
        {
            return _write(server_id, service, null, WriteType.INSERT);
        }

        public override TModel Update<TModel>(ServerIdentifier server_id, AdapterService<TModel> service, TModel row)
        {
            return _write(server_id, service, row, WriteType.UPDATE_OR_INSERT);
        }

        /// <summary>
        /// Example: with servers 1 and 7 and server_id 0, two requests are made and server 1's rows
        /// come before server 7's; with server_id 7 only one request is made. The id of 0 passed to
        /// _read means no id parameter is sent.
        /// </summary>
        public override IReadOnlyList<TModel> GetBy<TModel>(ServerIdentifier server_id, AdapterService<TModel> service, IReadOnlyDictionary<string, string> filter, bool raw)
        {
            var result = new List<TModel>();

            foreach (var server in _wrapper.Get<ServerService>().GetAll())
            {
                if (server_id == 0 || server_id == server.ServerId)
                    result.AddRange(_read(server.ServerId, service, 0, filter, raw));
            }

            return result;
        }

        /// <summary>
        /// Uses the same loop as GetBy but sends no filter. Because each matching server is asked
        /// separately, this can return more than one row for one id.
        /// </summary>
        public override IReadOnlyList<TModel> GetById<TModel>(ServerIdentifier server_id, AdapterService<TModel> service, RowIdentifier id, bool raw)
        {
            var result = new List<TModel>();

            foreach (var server in _wrapper.Get<ServerService>().GetAll())
            {
                if (server_id == 0 || server_id == server.ServerId)
                    result.AddRange(_read(server.ServerId, service, id, null, raw));
            }

            return result;
        }

        private IReadOnlyList<TModel> _read<TModel>(ServerIdentifier server_id, AdapterService<TModel> service, RowIdentifier id, IReadOnlyDictionary<string, string> filter, bool raw) where TModel : Model
        {
            var server = Server.From(_wrapper, server_id);

            // Tables the server excludes from sync return an empty result without any request
            // being sent.
            if (server.UnsynchronizedTables.Contains(service.TableName))
            {
                Log.Information("Cannot sync table " + service.TableName + " from server " + server + ", skip.");
                return ImmutableArray<TModel>.Empty;
            }

            var wrapper_name = service.WrapperName;
            var service_name = service.ServiceName;

            var result = new List<TModel>();
            // A null filter is sent as an empty JSON object rather than as null.
            var filter_json = Newtonsoft.Json.JsonConvert.SerializeObject(filter ?? new Dictionary<string, string>());

            var request = ZendHelper.BuildRequest(_wrapper, server, "app", "api", "database-read");
            // Allows 15 seconds in total for the request.
            request.TotalTimeoutMilliseconds = 15000;
            request.AddParam("wrapper_name", wrapper_name);
            request.AddParam("service_name", service_name);
            request.AddParam("table_name", service.TableName);
            request.AddParam("server_id", ((uint)server_id).ToString());
            // An id of 0 means no id restriction, so the parameter is left out entirely.
            if (id != 0)
                request.AddParam("id", ((long)id).ToString());
            request.AddParam("filter", filter_json);
            // Sends the service's column names joined by commas, for example "id,name,server_id".
            request.AddParam("response_columns", service.TableColumns.Join(","));

            try
            {
                using (var response = request.Post())
                {
                    DatabaseReadResponse<TModel> web_data = null;

                    // The response body is always treated as gzip data; a body that is not gzip
                    // throws here and is handled by the catch below.
                    using (var reader = new System.IO.StreamReader(new System.IO.Compression.GZipStream(response.ReadAsStream(), System.IO.Compression.CompressionMode.Decompress)))
                    using (var json_reader = new Newtonsoft.Json.JsonTextReader(reader))
                    {
                        // The serializer returns null for an empty body. In that case an empty
                        // envelope is substituted, whose IsSuccess is false, so the code below can
                        // read it without a null check.
                        web_data = new Newtonsoft.Json.JsonSerializer().Deserialize<DatabaseReadResponse<TModel>>(json_reader);
                        if (web_data == null)
                            web_data = new DatabaseReadResponse<TModel>();
                    }

                    if (web_data.IsSuccess)
                    {
                        // Rows whose id is 0 are dropped before being returned.
                        foreach (var row in web_data.Rows.Where(r => r.id != 0))
                        {
                            // The wrapper and service are attached before Load, so Load can use
                            // them.
                            row.Wrapper = _wrapper;
                            row.SetService(service);
                            row.Load();
                            result.Add(row);
                        }
                    }

                    Log.Debug($"is success: {web_data?.IsSuccess}, count of rows: {result.Count}");
                    Log.Debug("sql: " + web_data.DebugSql);
                    Log.Debug($"WEB DATA SERVICE: Loaded {result.Count} instances of {service.TableName}s");
                }
            }
            catch (System.Exception e)
            {
                // Any network, decompression, parsing or Load failure lands here. Rows already
                // added before the failure stay in the returned list.
                Log.Fatal(e);
            }

            return result;
        }
    }
}
