/*
 * Downloads requested shop assets, then files, by guid from the server when the connection allows
 * it. For each group, _getOutdatedFiles checks the local copies in parallel and keeps those that
 * are missing, older than 300 days or whose thumb-size marker is stale.
 * _synchronizeUsingZipFilesAsync then fetches these in zip chunks, writes each entry to its local
 * path and writes a marker file beside it. Progress is scaled to twice the requested count: the
 * check fills the first half and the download the second. Connectivity and cancellation are
 * checked again before each chunk, and either one stops the remaining chunks.
 */
using ALVITIA.Models;
using ALVITIA.Network.Http;
using System;
using System.Collections.Concurrent;
using System.Collections.Immutable;
using System.Linq;
using System.Threading.Tasks;

namespace ALVITIA.Framework {
    public class SyncService_DownloadFileByGuid : AbstractSyncService {

        /// <summary>
        /// Verbosity switch: 1 or more logs connectivity decisions and phase messages, and 2 or
        /// more also logs every requested guid.
        /// </summary>
        public static int DEBUG;

        private readonly SyncLogger _logger;

        /// <summary>
        /// Edge length asked for when a thumbnail is wanted; 0 requests the full file. It is also
        /// written as ASCII text into each downloaded file's marker file.
        /// </summary>
        private readonly int _thumb_size;

        /// <summary>
        /// Resolved once in the constructor, so every later check and write uses the same local
        /// paths.
        /// </summary>
        private readonly ImmutableArray<NeededFile> _file_guids;
        private readonly ImmutableArray<NeededFile> _shop_asset_guids;

        /// <summary>
        /// Passed unchanged to every chunk request; the default is 10 with a 40-second window.
        /// </summary>
        public (int speed_bps, int speed_time_seconds) LowSpeedLimit{ get; set; } = (10, 40);
        /// <summary>
        /// Defaults are 600,000 ms (10 minutes) for a whole chunk download and 5,000 ms (5 seconds)
        /// to connect.
        /// </summary>
        public int TotalTimeoutMilliseconds{ get; set; } = 600_000;
        public int ConnectTimeoutMilliseconds{ get; set; } = 5_000;

        public SyncService_DownloadFileByGuid(Forms.IWindowContext window_context, Standard.Server server, SyncProcessCancellation cancellation, SyncLogger logger, ImmutableArray<string> file_guids, ImmutableArray<string> shop_asset_guids, int thumb_size) : base(window_context, server, cancellation) {
            _logger = logger;

            var filepathhelper = window_context.Wrapper.Get<FilePathHelper>();

            // Each guid gets its local path through FilePathHelper, with the model type as the
            // generic argument; the same guid in both lists yields two separate entries.
            _file_guids = file_guids.Select(g => new NeededFile<FileModel>(filepathhelper, g)).ToImmutableArray<NeededFile>();
            _shop_asset_guids = shop_asset_guids.Select(g => new NeededFile<ShopAssetModel>(filepathhelper, g)).ToImmutableArray<NeededFile>();

            _thumb_size = thumb_size;
        }

        private bool _canDownloadFiles() {
            bool can_download_with_mobiledata = _wrapper.Settings().Get(FrameworkSettings.SyncMobiledataFileDownload);
            bool has_wifi = _wrapper.Get<PingService>().HasWifiProbably();
            // This reduces to has_wifi || can_download_with_mobiledata: with wifi the setting is
            // ignored and without wifi it decides, so the setting false with no wifi gives false.
            bool ret = (can_download_with_mobiledata && !has_wifi) || has_wifi; // if has_wifi => true
            if(DEBUG>= 1){
                Log.Information($"can_download_with_mobiledata = {can_download_with_mobiledata}, has_wifi = {has_wifi} => ret = {ret}");
            }
            return ret;
        }

        override protected async Task<SyncServiceResult> InternalSynchronizeAsync(BaseSyncDiagnostics diag) {
            // In test mode the result is Skipped and neither disk nor network is touched.
            if(Platform.TestMode) return new SyncServiceResult(SyncDetailedStatus.Skipped);

            if(_canDownloadFiles()){
                if(DEBUG>= 1){
                    Log.Debug($"Download specified files/shop_assets by guid...");
                }

                // Shop assets are fully processed before files. Download and unzip errors are
                // caught and logged per chunk, so Success is returned even when chunks failed or
                // were stopped.
                await _synchronizeUsingZipFilesAsync<ShopAssetModel>(_shop_asset_guids, diag);
                await _synchronizeUsingZipFilesAsync<FileModel>(_file_guids, diag);

                return new SyncServiceResult(SyncDetailedStatus.Success);
            }else{
                if(DEBUG>= 1){
                    Log.Debug($"Cannot download files/shop_assets by guid: no wifi!");
                }

                return new SyncServiceResult(SyncDetailedStatus.Skipped);
            }
        }

        /// <summary>
        /// Returns the files whose local copy must be downloaded, in input order. The
        /// decoding-bitmap and file-write activity states stay registered while this runs and are
        /// removed in finally, also when the check throws.
        /// </summary>
        private ImmutableArray<NeededFile> _getOutdatedFiles<TFileTable>(ImmutableArray<NeededFile> files, BaseSyncDiagnostics diag){
            var activity_service = _wrapper.HandleDeviceActivities();
            var activity_resize = activity_service.AddActivityState(DeviceActivityState.DecodingBitmap, "_getOutdatedFiles");
            var activity_file_write = activity_service.AddActivityState(DeviceActivityState.FileWrite, "_getOutdatedFiles");

            try {
                diag.AddChild(out SyncTaskDiagnostics each_diag);
                each_diag.Title = $"Look for missing local files (check '{files.Length}' guids)";
                using(each_diag.TrackNetTime()){
                    // check guids state
                    _logger.PushMessage("#check pictures: ".Translate());
                    int log_current_i = 0;
                    // Progress is pushed every log_segment items, at least 10 or else one percent
                    // of the list: 5,000 guids give 50 and 300 guids give 10.
                    int log_segment = Math.Max(10, files.Length/100);
                    int log_max = files.Length;
                {
                    var range_partitioner = Partitioner.Create(0, files.Length);
                    // Each index is written by exactly one partition, so the flags need no
                    // locking; the final Where reads them only after Parallel.ForEach has
                    // returned.
                    var file_needs_to_be_synced = new bool[files.Length];
                    Parallel.ForEach(range_partitioner, (range, loopState) => {
                        for (int i = range.Item1; i < range.Item2; i++) {
                            try {
                                var f = files[i];

                                var file_info = new System.IO.FileInfo(f.file_path);
                                var thumb_file_info = new System.IO.FileInfo(f.thumbsize_path(_thumb_size));

                                // A file of 100 bytes or less counts as missing. A missing file
                                // gets the Epoch timestamp, which also makes it old.
                                var file_exists = file_info.Exists && file_info.Length > 100;
                                var timestamp_content = file_exists ? UnixTimestamp.FromDateTime(file_info.LastWriteTimeUtc) : UnixTimestamp.Epoch;
                                // Content last written more than 300 days ago is fetched again,
                                // whatever the state of the marker.
                                var file_is_old = (UnixTimestamp.Now - timestamp_content).TotalDays > 300;

                                var thumbsize_exists = thumb_file_info.Exists;
                                var timestamp_thumbsize = thumbsize_exists ? UnixTimestamp.FromDateTime(thumb_file_info.LastWriteTimeUtc) : UnixTimestamp.Epoch;

                                // The marker is current only if it was written no earlier than the
                                // content. Downloading writes the content first and the marker
                                // second, which keeps this true after a successful sync.
                                var thumbsize_is_current = thumbsize_exists && timestamp_thumbsize >= timestamp_content;

                                if(!file_exists || file_is_old || !thumbsize_is_current){
                                    Log.Debug($"File {f.guid}: does not exist = {!file_exists}, is old = {file_is_old}, thumb size does not exist = {thumbsize_exists}, thumb size doesnt match = {!thumbsize_is_current}, timestamp_thumbsize = {timestamp_thumbsize}, timestamp_content = {timestamp_content}");

                                    file_needs_to_be_synced[i] = true;
                                }
                            } catch(Exception ex){
                                Log.Error(ex);
                            }
                            int currenti = log_current_i++;
                            if(currenti % log_segment == 0){
                                // Scaled against twice the count because the download loop reports
                                // the second half of the bar.
                                _logger.PushProgress(currenti, log_max*2);
                            }
                        }
                    });

                    return files.Where((f, i) => file_needs_to_be_synced[i]).ToImmutableArray();
                }
                }
            }finally{
                activity_service.RemoveActivityState(activity_resize);
                activity_service.RemoveActivityState(activity_file_write);
            }
        }

        private async Task _synchronizeUsingZipFilesAsync<TFileTable>(ImmutableArray<NeededFile> files, BaseSyncDiagnostics diag){
            // Nothing is checked or downloaded while offline, and an empty list also skips the
            // check.
            if(_wrapper.Get<PingService>().IsOnlineProbably(null)){
                if(files.Length > 0){
                    // Progress uses the requested count, not the outdated count, so this half
                    // lines up with the scale used by _getOutdatedFiles.
                    var files_to_sync_count = files.Length;

                    if(DEBUG>= 2){
                        Log.Debug($"Download specified files/shop_assets by guid: {files.Select(g => g.guid).Join(",")}");
                    }

                    var files_to_sync = _getOutdatedFiles<TFileTable>(files, diag);

                    // download zip
                    if(files_to_sync.Length > 0){
                        // Chunks are smaller on iOS. For example, 250 outdated files with chunk
                        // size 100 give 3 chunks of 100, 100 and 50.
                        int chunk_size = Platform.Is(OperatingSystem.iOS) ? 20 : 100;
                        int chunk_count = (int)Math.Ceiling((double)files_to_sync.Length / chunk_size);
                        for(int i=0; i<chunk_count; i++){
                            var single_files_to_sync = files_to_sync.Skip(i * chunk_size).Take(chunk_size).ToArray();
                            if(single_files_to_sync.Length == 0) continue;

                            _logger.PushMessage("#download pictures: ".Translate());
                            // Maps chunk i onto the second half of the bar: with 400 requested
                            // files and 4 chunks, chunk 1 reports 400 + 100 = 500 of 800.
                            _logger.PushProgress(files_to_sync_count + ((double)i / chunk_count * files_to_sync_count), files_to_sync_count*2);

                            diag.AddChild(out SyncTaskDiagnostics each_diag);
                            each_diag.Title = $"Download chunk #{i+1} of {chunk_count} with '{single_files_to_sync.Length}' guids";
                            using(each_diag.TrackNetTime()){
                                // The temporary zip goes under the external app directory and is
                                // named after the current Unix second.
                                var filepath_tmp = System.IO.Path.Combine(_wrapper.Get<Standard.IStoragePathService>().GetExternalAppDirectory(), "temp-download", UnixTimestamp.Now.UnixTimeSeconds + ".zip");

                                try {
                                    // Connectivity and cancellation are checked again for each
                                    // chunk. Either break abandons all remaining chunks, and files
                                    // already unpacked stay in place.
                                    if(!_canDownloadFiles()){
                                        Log.Warning($"Stop download - lost wifi...");
                                        break;
                                    }

                                    if(_cancellation.IsCancelled()){
                                        Log.Warning($"Stop download - cancelled...");
                                        break;
                                    }

                                    // DOWNLOAD
                                    Log.Information($"Download chunk {i} of {chunk_count} with {single_files_to_sync.Length} {typeof(TFileTable).Name}s into {filepath_tmp}: {single_files_to_sync.Select(g => g.guid).Join(",")}");

                                    // The model type selects both the endpoint and, below, the
                                    // name of the guid parameter.
                                    HttpRequest request = ZendHelper.BuildRequest(_wrapper, _server, "app", "api", typeof(TFileTable) == typeof(FileModel) ? "download-files" : "download-shop-assets");

                                    request.LowSpeedLimit = LowSpeedLimit;
                                    request.TotalTimeoutMilliseconds = TotalTimeoutMilliseconds;
                                    request.ConnectTimeoutMilliseconds = ConnectTimeoutMilliseconds;

                                    // With a thumbnail size, the server is asked for a square
                                    // resolution 5 pixels larger, so 200 gives 205x205.
                                    if(_thumb_size != 0){
                                        int x = _thumb_size+5;
                                        request.AddParam("thumb", "1");
                                        request.AddParam("resolution", $"{x}x{x}");
                                    }else{
                                        request.AddParam("thumb", "0");
                                    }
                                    request.AddParam(typeof(TFileTable) == typeof(FileModel) ? "file_guids" : "shop_asset_guids", single_files_to_sync.Select(g => g.guid).Join(","));

                                    // Creates the temp directory, which may not exist yet on first
                                    // use.
                                    System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(filepath_tmp));
                                    using(var response = request.Post())
                                    using(var response_stream = response.ReadAsStream())
                                    using(var stream = _wrapper.Get<Standard.IStorageFileService>().OpenStream(filepath_tmp)){
                                        await response_stream.CopyToAsync(stream);
                                    }
                                } catch(Exception ex){
                                    each_diag.Error($"Download of zip file of {single_files_to_sync.Length} {typeof(TFileTable).Name}s (chunk {i} of {chunk_count}) failed: {ex}");
                                    Log.Error($"Download of zip file of {single_files_to_sync.Length} {typeof(TFileTable).Name}s (chunk {i} of {chunk_count}) failed: {ex}");
                                    _wrapper.Get<Standard.IStorageFileService>().TryDelete(filepath_tmp);
                                    // An error text containing "Disk full" stops all further
                                    // chunks. Any other error skips only this chunk after the
                                    // partial zip is deleted.
                                    if(ex.ToString().Contains("Disk full")){
                                        break;
                                    }
                                    continue;
                                }

                                try {
                                    // UNZIP INTO APP FOLDER
                                    if(_wrapper.Get<Standard.IStorageFileService>().Size(filepath_tmp) == 0){
                                        each_diag.Error("The zip file is empty, probably because none of the requested guids exist on the server.");
                                        Log.Warning($"The zip file is empty, probably because none of the requested guids exist on the server.");
                                        _wrapper.Get<Standard.IStorageFileService>().TryDelete(filepath_tmp);
                                        continue;
                                    }

                                    var thumb_size_bytes = System.Text.Encoding.ASCII.GetBytes(_thumb_size.ToString());

                                    using(var zipArchive = System.IO.Compression.ZipFile.OpenRead(filepath_tmp)) {
                                        foreach (var entry in zipArchive.Entries) {
                                            // Entry names are matched against all outdated files
                                            // of this group, not just the current chunk, and
                                            // FileMode.Create overwrites any existing copy.
                                            var guid = System.IO.Path.GetFileName(entry.FullName);
                                            var f = files_to_sync.FirstOrDefault(g => g.guid == guid);
                                            if(f != null && !string.IsNullOrEmpty(f.file_path)){
                                                using(var stream_zip = entry.Open())
                                                using(var stream_file = _wrapper.Get<Standard.IStorageFileService>().OpenStream(f.file_path, System.IO.FileMode.Create, System.IO.FileAccess.Write)){
                                                    stream_zip.CopyTo(stream_file);
                                                }
                                                Log.Debug($"File {f.guid}: write content: file_path = {f.file_path}");

                                                // The marker holds the thumb size as ASCII text and
                                                // is written after the content, so its newer
                                                // timestamp makes the file count as current on the
                                                // next check.
                                                using(var stream_file = _wrapper.Get<Standard.IStorageFileService>().OpenStream(f.thumbsize_path(_thumb_size), System.IO.FileMode.Create, System.IO.FileAccess.Write)){
                                                    stream_file.Write(thumb_size_bytes, 0, thumb_size_bytes.Length);
                                                }
                                                Log.Debug($"File {f.guid}: write content: thumbsize_path = {f.thumbsize_path(_thumb_size)}");
                                            }else{
                                                Log.Error($"File with guid was returned in zip file, but had not been requested: {guid}");
                                            }
                                        }
                                    }

                                    // The temp zip is deleted on success and on every failure
                                    // path.
                                    _wrapper.Get<Standard.IStorageFileService>().TryDelete(filepath_tmp);
                                } catch(Exception ex){
                                    Log.Warning($"Decompression of zip file of {single_files_to_sync.Length} {typeof(TFileTable).Name}s (chunk {i}) failed: {ex}");
                                    _wrapper.Get<Standard.IStorageFileService>().TryDelete(filepath_tmp);
                                    continue;
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
