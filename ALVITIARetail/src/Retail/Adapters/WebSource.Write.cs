using ALVITIA.Framework;
using ALVITIA.Network.Http;
using ALVITIA.Standard;
using Newtonsoft.Json;
using ALVITIA.DatabaseSchema;

namespace ALVITIA.Retail.Adapters
{
    public partial class WebSource
    {
        /// <summary>
        /// Writes one row on the server at once (app/api/database-write): INSERT makes a new row
        /// (from row, or an empty one), UPDATE_OR_INSERT writes the row by its id. Gives the row as
        /// the server stored it, or null when the write failed.
        /// </summary>
        private TModel _write<TModel>(ServerIdentifier server_id, AdapterService<TModel> service, TModel row, WriteType write_type) where TModel : Model
        {
            var server = Server.From(_wrapper, server_id);

            var request = ZendHelper.BuildRequest(_wrapper, server, "app", "api", "database-write");
            request.TotalTimeoutMilliseconds = 15000;
            request.AddParam("wrapper_name", service.WrapperName);
            request.AddParam("service_name", service.ServiceName);
            request.AddParam("table_name", service.TableName);
            request.AddParam("server_id", ((uint)server_id).ToString());
            request.AddParam("write_type", write_type.ToString());
            request.AddParam("row", row == null ? "{}" : JsonConvert.SerializeObject(row));

            try
            {
                using (var response = request.Post())
                using (var reader = new System.IO.StreamReader(new System.IO.Compression.GZipStream(response.ReadAsStream(), System.IO.Compression.CompressionMode.Decompress)))
                using (var json_reader = new JsonTextReader(reader))
                {
                    var web_data = new JsonSerializer().Deserialize<DatabaseWriteResponse<TModel>>(json_reader);
                    if (web_data != null && web_data.IsSuccess)
                    {
                        web_data.Row.Wrapper = _wrapper;
                        web_data.Row.SetService(service);
                        web_data.Row.Load();
                        return web_data.Row;
                    }
                    Log.Error($"WEB DATA SERVICE: writing {service.TableName} on {server} failed: {web_data?.ErrorMessage}");
                }
            }
            catch (System.Exception e)
            {
                Log.Fatal(e);
            }

            return null;
        }
    }
}
