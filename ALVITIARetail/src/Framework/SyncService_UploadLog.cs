using System.IO;
using System.Linq;
using System.Threading.Tasks;
using ALVITIA.Forms;
using ALVITIA.Network.Http;
using ALVITIA.Standard;

namespace ALVITIA.Framework
{
    /// <summary>
    /// Sends the app's log files (the "logs" folder of the external app directory, oldest first)
    /// with the "upload-logs" action and deletes each one the server accepts.
    /// </summary>
    public sealed class SyncService_UploadLog : AbstractSyncService
    {
        private readonly SyncLogger _logger;

        public SyncService_UploadLog(IWindowContext window_context, Server server, SyncProcessCancellation cancellation, SyncLogger logger)
            : base(window_context, server, cancellation)
        {
            _logger = logger;
        }

        public static string GetDirectory(Wrapper wrapper)
        {
            return Path.Combine(wrapper.Get<IStoragePathService>().GetExternalAppDirectory(), "logs");
        }

        protected override async Task<SyncServiceResult> InternalSynchronizeAsync(BaseSyncDiagnostics diag)
        {
            var directory = GetDirectory(_wrapper);
            var files = Directory.Exists(directory) ? Directory.GetFiles(directory).OrderBy(f => f).ToArray() : new string[0];
            diag.Info($"Count of log files: {files.Length}");

            for (int i = 0; i < files.Length; i++)
            {
                if (_cancellation.IsCancelled())
                {
                    return new SyncServiceResult(SyncDetailedStatus.Skipped);
                }

                _logger.PushMessage("#upload logs: ".Translate() + $"{i + 1} / {files.Length}");
                _logger.PushProgress(i, files.Length);

                diag.AddChild(out SyncUploadLogDiagnostics diag_log);
                diag_log.Path = files[i];
                using (diag_log.TrackNetTime())
                {
                    var ok = await UploadHelper.PostAsync(_wrapper, _server, "upload-logs", diag_log,
                        ("logs", File.ReadAllText(files[i])));
                    if (!ok)
                    {
                        return new SyncServiceResult(SyncDetailedStatus.UnknownError, NetworkStatus.WebErrorOccured, "log upload refused: " + Path.GetFileName(files[i]));
                    }
                }
                File.Delete(files[i]);
            }

            _logger.Finish();
            return new SyncServiceResult(SyncDetailedStatus.Success);
        }
    }
}
