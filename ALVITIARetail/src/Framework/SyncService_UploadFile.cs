using System;
using System.IO;
using System.Threading.Tasks;
using ALVITIA.Forms;
using ALVITIA.Network.Http;
using ALVITIA.Standard;

namespace ALVITIA.Framework
{
    /// <summary>
    /// Sends the queued files (photos) or shop assets of one server in chunks of the chunk size
    /// setting with the "upload-file" or "upload-shop-asset" action. Each accepted chunk is marked, so an
    /// interrupted upload goes on where it stopped; a fully sent file moves to the uploaded folder.
    /// </summary>
    public sealed class SyncService_UploadFile : AbstractSyncService
    {
        private readonly SyncLogger _logger;
        private readonly SyncUploadQueueFileTable _table;

        public SyncService_UploadFile(IWindowContext window_context, Server server, SyncProcessCancellation cancellation, SyncLogger logger, SyncUploadQueueFileTable table)
            : base(window_context, server, cancellation)
        {
            _logger = logger;
            _table = table;
        }

        private static FileQueued[] _listQueued(IWindowContext window_context, Server server, SyncUploadQueueFileTable table)
        {
            return table == SyncUploadQueueFileTable.File
                ? QueueFileHandler.Get(window_context, server.ServerId).ListFilesQueued()
                : QueueShopAssetHandler.Get(window_context, server.ServerId).ListFilesQueued();
        }

        /// <summary>
        /// The number of queued files, at least 1 so the step keeps a weight.
        /// </summary>
        public static double GetAmountOfWork(IWindowContext window_context, Server server, SyncUploadQueueFileTable table)
        {
            return Math.Max(1, _listQueued(window_context, server, table).Length);
        }

        protected override async Task<SyncServiceResult> InternalSynchronizeAsync(BaseSyncDiagnostics diag)
        {
            var action = _table == SyncUploadQueueFileTable.File ? "upload-file" : "upload-shop-asset";
            var files = _listQueued(_window_context, _server, _table);
            diag.Info($"Count of queued {_table}: {files.Length}");

            for (int i = 0; i < files.Length; i++)
            {
                var file = files[i];
                var bytes = file.ContentAsset();
                if (bytes == null)
                {
                    diag.Warning("Unreadable queued file: " + file.FullPathAsset);
                    continue;
                }

                _logger.PushMessage("#upload files: ".Translate() + $"{i + 1} / {files.Length}");
                _logger.PushProgress(i, files.Length);

                diag.AddChild(out SyncUploadFileDiagnostics diag_file);
                diag_file.Path = file.FullPathAsset;
                using (diag_file.TrackNetTime())
                {
                    foreach (var (offset, size, is_last_chunk) in file.GetMissingChunks(bytes, _wrapper.GetSyncChunkUploadChunkSize()))
                    {
                        if (_cancellation.IsCancelled())
                        {
                            return new SyncServiceResult(SyncDetailedStatus.Skipped);
                        }

                        diag_file.AddChild(out SyncUploadFileChunkDiagnostics diag_chunk);
                        diag_chunk.Path = $"{file.FullPathAsset} @ {offset}+{size}";
                        var ok = await UploadHelper.PostAsync(_wrapper, _server, action, diag_chunk,
                            ("file_name", Path.GetFileName(file.FullPathAsset)),
                            ("offset", offset.ToString()),
                            ("is_last_chunk", is_last_chunk ? "1" : "0"),
                            ("data", Convert.ToBase64String(bytes, offset, size)));
                        if (!ok)
                        {
                            return new SyncServiceResult(SyncDetailedStatus.UnknownError, NetworkStatus.WebErrorOccured, "file upload refused: " + Path.GetFileName(file.FullPathAsset));
                        }
                        file.SetChunkUploaded(offset, size, true);
                    }
                }
                file.PostUpload();
            }

            _logger.Finish();
            return new SyncServiceResult(SyncDetailedStatus.Success);
        }
    }
}
