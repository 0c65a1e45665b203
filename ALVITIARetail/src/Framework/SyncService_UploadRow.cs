using System.IO;
using System.Threading.Tasks;
using ALVITIA.Forms;
using ALVITIA.Network.Http;
using ALVITIA.Standard;
using Newtonsoft.Json.Linq;

namespace ALVITIA.Framework
{
    /// <summary>
    /// Sends the queued row files of one server, oldest first, with the "upload-rows" action (rows:
    /// a JSON list holding the queued row); each row the server accepts is moved to the uploaded
    /// folder. The first refused row ends the run, so rows stay in order.
    /// </summary>
    public sealed class SyncService_UploadRow : AbstractSyncService
    {
        private readonly SyncLogger _logger;

        public SyncService_UploadRow(IWindowContext window_context, Server server, SyncProcessCancellation cancellation, SyncLogger logger)
            : base(window_context, server, cancellation)
        {
            _logger = logger;
        }

        /// <summary>
        /// The number of queued rows, at least 1 so the step keeps a weight.
        /// </summary>
        public static double GetAmountOfWork(IWindowContext window_context, Server server)
        {
            return System.Math.Max(1, QueueRowHandler.Get(window_context, server.ServerId).ListQueuedRows().Length);
        }

        protected override async Task<SyncServiceResult> InternalSynchronizeAsync(BaseSyncDiagnostics diag)
        {
            var rows = QueueRowHandler.Get(_window_context, _server.ServerId).ListQueuedRows();
            diag.Info($"Count of queued rows: {rows.Length}");

            for (int i = 0; i < rows.Length; i++)
            {
                if (_cancellation.IsCancelled())
                {
                    return new SyncServiceResult(SyncDetailedStatus.Skipped);
                }

                var row = rows[i];
                _logger.PushMessage($"#upload data: ".Translate() + $"{i + 1} / {rows.Length}");
                _logger.PushProgress(i, rows.Length);

                diag.AddChild(out SyncUploadRowDiagnostics diag_row);
                diag_row.Path = row.FullPath;
                using (diag_row.TrackNetTime())
                {
                    var ok = await UploadHelper.PostAsync(_wrapper, _server, "upload-rows", diag_row,
                        ("rows", "[" + row.ContentData() + "]"));
                    if (!ok)
                    {
                        return new SyncServiceResult(SyncDetailedStatus.UnknownError, NetworkStatus.WebErrorOccured, "row upload refused: " + Path.GetFileName(row.FullPath));
                    }
                }
                row.PostUpload();
            }

            _logger.Finish();
            return new SyncServiceResult(SyncDetailedStatus.Success);
        }
    }

    /// <summary>
    /// Posts one upload request; the server's JSON answer has "result": "success" when it took it.
    /// </summary>
    internal static class UploadHelper
    {
        public static Task<bool> PostAsync(Wrapper wrapper, Server server, string action, BaseSyncDiagnostics diag, params (string name, string value)[] parameters)
        {
            return Task.Run(() =>
            {
                var request = ZendHelper.BuildRequest(wrapper, server, "app", "api", action);
                foreach (var (name, value) in parameters)
                {
                    request.AddParam(name, value);
                }

                using (var response = request.Post())
                {
                    var body = response.ReadAsString();
                    try
                    {
                        return JObject.Parse(body).Value<string>("result") == "success";
                    }
                    catch (Newtonsoft.Json.JsonException)
                    {
                        diag.Error($"{action}: invalid answer: {body}");
                        return false;
                    }
                }
            });
        }
    }
}
