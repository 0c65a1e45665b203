/*
 * Turns captured photos into queue rows and fills in their thumbnails later. On insert, a
 * subclass-built row is saved, and the photo is moved into the queued directory under the row id.
 * It is then copied to a guid-based path, and the row is saved again with a placeholder thumbnail
 * string. HandleQueued copies an original file and its JSON queue row into a thumbnail-pending
 * directory. ProcessPendingThumbnails then renders each pending original into a small annotated
 * bitmap, gzips and base64-encodes it, and swaps it for the placeholder inside the JSON. The
 * rewritten JSON goes to QueueRowHandler's queued directory. Other methods list the queued,
 * uploaded and pending files and delete uploaded files older than thirty days.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Runtime;
using System.Threading.Tasks;
using System.Linq;
using System.IO.Compression;
using ALVITIA;
using ALVITIA.CrossPlatformServices;
using ALVITIA.Diagnostics;
using ALVITIA.Forms;
using ALVITIA.Helpers;
using ALVITIA.Json;
using ALVITIA.Skia;
using ALVITIA.Standard;
using Xamarin.Essentials;
using MainThread = ALVITIA.Standard.MainThread;
using Xamarin.Forms;
using ALVITIA.Models;

namespace ALVITIA.Framework
{
    /// <summary>
    /// Generic over the row model type, so each subclass handles one file model and decides how a
    /// fresh row is built through _createRow.
    /// </summary>
    public abstract class QueueBaseFileHandler<TFileModel>
    :
        QueueBaseHandler
    where
        TFileModel : ALVITIA.Models.IFileModel
    {
        /// <summary>
        /// Passes all arguments to QueueBaseHandler unchanged; _queue_type, _server_id, _wrapper
        /// and _window_context used below come from that base.
        /// </summary>
        protected QueueBaseFileHandler (
            IWindowContext window_context,
            ServerIdentifier server_id,
            string queue_type
        ) : base (
            window_context,
            server_id,
            queue_type)
        {
        }

        /// <summary>
        /// The directory name is the queue type followed by DirectorySuffix and
        /// "-thumbnail-pending". It sits under the SD card app directory when _isSdcardPreferred
        /// returns true, otherwise under the external app directory.
        /// </summary>
        public string GetDirectoryThumbnailPending ()
        {
            if (this._isSdcardPreferred ())
            {
                return Path.Combine (this._wrapper.Get<IStoragePathService> ().GetSdcardAppDirectory (), $"{this._queue_type}{DirectorySuffix}-thumbnail-pending");
            }

            return Path.Combine (this._wrapper.Get<IStoragePathService> ().GetExternalAppDirectory (), $"{this._queue_type}{DirectorySuffix}-thumbnail-pending");
        }

        /// <summary>
        /// Built the same way as the pending directory, with a "-thumbnail-done" ending, so both
        /// share one base directory.
        /// </summary>
        public string GetDirectoryThumbnailDone ()
        {
            if (this._isSdcardPreferred ())
            {
                return Path.Combine (this._wrapper.Get<IStoragePathService> ().GetSdcardAppDirectory (), $"{this._queue_type}{DirectorySuffix}-thumbnail-done");
            }

            return Path.Combine (this._wrapper.Get<IStoragePathService> ().GetExternalAppDirectory (), $"{this._queue_type}{DirectorySuffix}-thumbnail-done");
        }

        /// <summary>
        /// Always true here, so both thumbnail directories in this class resolve under the SD card
        /// app directory.
        /// </summary>
        protected override bool _isSdcardPreferred ()
        {
            return true;
        }

        /// <summary>
        /// Subclasses return a new row for the given server; the insert flow fills it, saves it and
        /// then relies on its id and guid.
        /// </summary>
        protected abstract TFileModel _createRow (ServerIdentifier server_id);

        /// <summary>
        /// Builds the event args from the photo's full path only, then runs the shared insert flow.
        /// </summary>
        public async Task InsertAssetAsync (PhotoFile photo_file, Action<IFileModel> initial_values_callback, Func<TFileModel, Task> on_result_async)
        {
            await this._insertAssetAsync (new PhotoSavedEventArgs (photo_file.FullPath), initial_values_callback, on_result_async);
        }

        /// <summary>
        /// Forwards to the same private insert flow, keeping any Comment the caller set on the
        /// args.
        /// </summary>
        public async Task InsertAssetAsync (PhotoSavedEventArgs photo_args, Action<IFileModel> initial_values_callback, Func<TFileModel, Task> on_result_async)
        {
            await this._insertAssetAsync (photo_args, initial_values_callback, on_result_async);
        }

        /// <summary>
        /// Shows a spinner on the main thread and runs the file work on a background task. It
        /// closes the spinner once that task ends. Exceptions inside the task are logged and not
        /// rethrown, so the caller's await completes normally even when on_result_async was never
        /// reached.
        /// </summary>
        private async Task _insertAssetAsync (PhotoSavedEventArgs photo_args, Action<IFileModel> initial_values_callback, Func<TFileModel, Task> on_result_async)
        {
            await MainThread.Of (this._wrapper).InvokeOnMainThreadAsync (async () =>
            {
                var progress = ProgressDialog.StartSpinner (
                    this._window_context,
                    "#process photo".Translate (),
                    "#please wait".Translate (),
                    gravity: DialogGravity.CenterScreen);

                await Task.Run (async () =>
                {
                    try
                    {
                        // Fresh row from the subclass; the comment and the caller's callback fill
                        // it before anything is written.
                        var row = this._createRow (this._server_id);

                        row.comment = photo_args.Comment;

                        // Runs before the first save, so values set by the callback are part of
                        // that first save.
                        initial_values_callback?.Invoke (row);

                        // First save; row.id is read right after it to name the queued file, so
                        // this save must come before _saveFileData.
                        await row.SaveAsync();

                        // Moves the photo into the queued directory as "<id>.jpg", for example id
                        // 42 gives "42.jpg".
                        var file_queued = this._saveFileData (row.id, photo_args);

                        // Both fields start at the queued path; local_file_path may be replaced by
                        // the guid path below, while _local_file_path_queued keeps the queued
                        // location.
                        row.local_file_path = file_queued.FullPathAsset;
                        row._local_file_path_queued = file_queued.FullPathAsset;
                        row.in_app = 1;

                        TrackingService.Track (
                            TrackingState.Info,
                            "PHOTO", // event_category
                            "SAVE", // event_action
                            photo_args.FullPath, // event_label
                            row.local_file_path); // event_detail

                        // An exception anywhere in this block leaves local_file_path at the queued
                        // path. A TryCopy result of false is only logged, and the row still points
                        // at the guid path.
                        try
                        {
                            var path_by_guid = this._wrapper.Get<FilePathHelper> ().FullPath_Guid<TFileModel> (row.guid);

                            Log.Debug ($"Copy {typeof (TFileModel).Name} to final path: {path_by_guid}");

                            // The guid path may sit in a directory that does not exist yet;
                            // TryCopy needs it in place.
                            Directory.CreateDirectory (Path.GetDirectoryName (path_by_guid));

                            if (this._wrapper.Get <IStorageFileService> ().TryCopy (
                                row.local_file_path, path_by_guid) == false)
                            {
                                Log.Fatal ("File copy failed: from row.local_file_path to path_by_guid: " + row.local_file_path + " => " + path_by_guid); 
                            }

                            row.local_file_path = path_by_guid;
                            row._local_file_path_by_guid = path_by_guid;

                        }
                        catch (Exception e)
                        {
                            // Only copy and path errors land here; the flow goes on to set the
                            // placeholder and save, so the row still gets stored.
                            Log.Error ($"Could not copy {typeof (TFileModel).Name} to final path: {e}");

                            TrackingService.Track (
                                TrackingState.Info,
                                "PHOTO", // event_category
                                "FAIL_SAVE", // event_action
                                photo_args.FullPath, // event_label
                                row.local_file_path,
                                e.Message); // event_detail
                        }

                        // Marks the thumbnail as not yet built; ProcessPendingThumbnails later
                        // finds this exact text in the row's JSON and replaces it with real data.
                        row.thumbnail_gzip_base64 = QueueBaseFileHandler<TFileModel>.THUMBNAIL_PLACEHOLDER;

                        // Second save stores the final paths, in_app and the placeholder.
                        await row.SaveAsync ();

                        // Called only after both saves succeeded; any exception from the callback
                        // is caught by the outer handler like any other failure.
                        await on_result_async (row);

                        row = default;
                    }
                    catch (Exception e)
                    {
                        // Logged as fatal and swallowed; the spinner is still closed after the
                        // awaited task returns.
                        Log.Fatal (e);
                    }
                });

                progress.Close ();
            });
        }

        /// <summary>
        /// Must not occur anywhere else in a row's JSON, because string.Replace below substitutes
        /// every occurrence.
        /// </summary>
        internal static readonly string THUMBNAIL_PLACEHOLDER = "__THUMBNAIL__";

        /// <summary>
        /// Requires the original file and a ".json" queue row file to exist; if any check fails it
        /// logs fatal and copies nothing. Both copies share the queue row's base name, for example
        /// ".../42.json" gives "42.original" and "42.json" in the pending directory.
        /// </summary>
        internal void HandleQueued(
            TFileModel row,
            string full_path_original_file,
            string full_path_queue_row)
        {
            if (File.Exists (full_path_original_file) == false)
            {
                Log.Fatal ($"Assertion failed: Original file doesn't seem to exist any more: full_path_original_file = {full_path_original_file}, full_path_queue_row = {full_path_queue_row}, row = {row}"); 
                return;
            }

            if (File.Exists (full_path_queue_row) == false)
            {
                Log.Fatal ($"Assertion failed: Queue row file doesn't seem to exist any more: full_path_original_file = {full_path_original_file}, full_path_queue_row = {full_path_queue_row}, row = {row}"); 
                return;
            }

            if (full_path_queue_row.EndsWith (".json") == false)
            {
                Log.Fatal ($"Assertion failed: Queue row file path doesn't seem to end with .json: full_path_original_file = {full_path_original_file}, full_path_queue_row = {full_path_queue_row}, row = {row}"); 
                return;
            }

            // The pending directory may not exist yet; the copies below need it.
            Directory.CreateDirectory (this.GetDirectoryThumbnailPending ());

            var thumbnail_pending_path_original_file =
                Path.Combine (this.GetDirectoryThumbnailPending (), Path.GetFileNameWithoutExtension (full_path_queue_row) + ".original");

            var thumbnail_pending_path_queue_row =
                Path.Combine (this.GetDirectoryThumbnailPending (), Path.GetFileNameWithoutExtension (full_path_queue_row) + ".json");

            // The original is copied first and the JSON second; a failed copy is logged and does
            // not stop the other copy.
            if (this._wrapper.Get <IStorageFileService> ().TryCopy (
                full_path_original_file, thumbnail_pending_path_original_file) == false)
            {
                Log.Fatal ("File copy failed: original file to thumbnail pending file: " + full_path_original_file + " => " + thumbnail_pending_path_original_file); 
            }

            if (this._wrapper.Get <IStorageFileService> ().TryCopy (
                full_path_queue_row, thumbnail_pending_path_queue_row) == false)
            {
                Log.Fatal ("File copy failed: queue row file to thumbnail pending row file: " + full_path_queue_row + " => " + thumbnail_pending_path_queue_row); 
            }
        }

        /// <summary>
        /// Works through every ".original" file in the pending directory, one at a time, reporting
        /// progress and per-file diagnostics. It stops early on cancellation and rethrows the first
        /// processing error after logging it.
        /// </summary>
        internal void ProcessPendingThumbnails(SyncLogger logger, SyncProcessCancellation cancellation, BaseSyncDiagnostics diag)
        {
            // The debug flag enables the step-by-step Debug logging below; value_fn supplies true
            // when the setting does not exist yet.
            var debug = (bool) this._wrapper.Settings().GetOrEnsureExists (
                key : FrameworkSettings.CameraThumbnailDebug,
                value_fn : () => true);

            Directory.CreateDirectory(this.GetDirectoryThumbnailPending());

            // The file list is taken once, so files added to the directory while the loop runs
            // wait for a later call.
            var files = this._wrapper.Get <IStorageDirectoryService> ().ListFiles (
                this.GetDirectoryThumbnailPending ()).Where (f => f.EndsWith (".original")).ToArray();

            var count = files.Length;

            diag.Info ($"Count: {count}");

            // Pairs each path with its zero-based index; messages show idx + 1, so the first of 5
            // files reads "1 of 5".
            foreach (var tuple in files.Select((o, i) => (i, o)))
            {
                var idx = tuple.i;
                var thumbnail_pending_path_original_file = tuple.o;

                // Checked before each file; files already done stay done, and the rest remain
                // pending for the next run.
                if (cancellation.IsCancelled ())
                {
                    // Abort if cancellation was requested by user
                    return;
                }

                SyncProcessFileDiagnostics file_diag;

                // Each file gets its own child diagnostics entry, whose net time covers the whole
                // using block below.
                diag.AddChild (out file_diag);

                file_diag.Title = $"{typeof(TFileModel)}: make thumbnail #{idx+1} of {count}";

                using (file_diag.TrackNetTime())
                {
                    logger.PushMessage ("#thumbnail: ".Translate () + $"{typeof (TFileModel)} ({idx + 1} of {count})");
                    // Reported before the work starts, so the first file shows progress 0 of
                    // count.
                    logger.PushProgress (idx, count);

                    try
                    {
                        Log.Information ("Thumbnail processing: start processing for: thumbnail_pending_path_original_file = " + thumbnail_pending_path_original_file);

                        if (debug) Log.Debug ($"Start thumbnail processing.");
                        // The queue row is found by the same base name as the original, for
                        // example "42.original" pairs with "42.json".
                        var thumbnail_pending_path_queue_row = Path.Combine (this.GetDirectoryThumbnailPending (), Path.GetFileNameWithoutExtension (thumbnail_pending_path_original_file) + ".json");

                        if (debug) Log.Debug ($"Queue row file path is " + thumbnail_pending_path_queue_row);
                        if (File.Exists (thumbnail_pending_path_queue_row) == false)
                        {
                            // Should never happen since we have added the guarantee that the json file has already been written before adding the original file into thumbnail directory
                            Log.Warning ("Assertion failed: Thumbnail processing: Queue row file in thumbnail directory doesn't seem to exist any more: thumbnail_pending_path_original_file = " + thumbnail_pending_path_original_file + " (exists), thumbnail_pending_path_queue_row = " + thumbnail_pending_path_queue_row + " (does not exist)");
                            // The orphan ".original" is left in place, so it is listed and skipped
                            // again on every later run.
                            continue;
                        }

                        if (debug) Log.Debug($"Verified that queue row file exists. Will now try to decode jpeg.");
                                
                        string thumbnail_base64;
                        ImageBuffer buf_smaller;

                        // A null result sends the file to the fallback branch, which builds a
                        // blank thumbnail instead.
                        var buf = ALVITIA.Skia.JpegDecoder.Decode (thumbnail_pending_path_original_file);
                        if (buf != null)
                        {
                            if (debug) Log.Debug ($"It seems to be a jpeg, and it was decoded successfully: {buf.Height}x{buf.Width}");

                            var orig_width = buf.Width;
                            var orig_height = buf.Height;
                            var thumb_width = 200;
                            // Width is fixed at 200 and height keeps the aspect ratio with integer
                            // math. For 4000x3000 that is 3000*200/4000 = 150; for 3000x4000 it is
                            // 4000*200/3000 = 266, truncated. Multiplying before dividing keeps
                            // the fraction until the last step.
                            var thumb_height = orig_height * thumb_width / orig_width;

                            // The thumbnail buffer holds 4 bytes per pixel, so 200x150 needs
                            // 120,000 bytes.
                            if (debug) Log.Debug ($"The thumbnail dimensions were calculated: {thumb_width}x{thumb_height} ");
                                
                            // Create small ByteArray
                            buf_smaller = new ImageBuffer (new ImageData { ByteArray = new byte[4*thumb_width*thumb_height]}, thumb_width, thumb_height);

                            if (debug) Log.Debug ($"The image buffer for the thumbnail was allocated.");

                            // Aggressively steals the memory allocated to the large image data before the collector runs
                            GCSettings.LargeObjectHeapCompactionMode = GCLargeObjectHeapCompactionMode.CompactOnce;
                            if (debug) Log.Debug ($"Garbage collector settings were changed. Start collection now.");

                            // CompactOnce applies to the next blocking full collection and then
                            // the mode goes back to default, which is why it is set again before
                            // each explicit collection.
                            GC.Collect ();
                            if (debug) Log.Debug ($"Garbage executed successfully. Run pending finalizers now.");

                            GC.WaitForPendingFinalizers ();
                            if (debug) Log.Debug ($"Finalizers were executed successfully.");

                            if (debug) Log.Debug ($"Will resize image now.");

                            // make small image
                            ALVITIA.Skia.ImageResize.Resize (buf, buf_smaller);
                            // Scales the full decoded image into the thumbnail buffer's
                            // 200-pixel-wide size.
                            if (debug) Log.Debug ($"Resize was successful.");

                            // Aggressively steals the memory allocated to the large image data before the collector runs
                            GCSettings.LargeObjectHeapCompactionMode = GCLargeObjectHeapCompactionMode.CompactOnce;
                            if (debug) Log.Debug ($"Garbage collector settings were changed. Start collection now.");

                            GC.Collect ();
                            if (debug) Log.Debug ($"Garbage executed successfully. Run pending finalizers now.");

                            GC.WaitForPendingFinalizers ();
                            if (debug) Log.Debug ($"Finalizers were executed successfully.");

                            // grey
                            if (debug) Log.Debug ($"Will make thumbnail grey now.");

                            // Grey and then blur work in place on the small buffer only; the
                            // full-size buffer is not changed.
                            ALVITIA.Skia.ImageGreyscale.MakeGrey (buf_smaller);
                            if (debug) Log.Debug ($"Make grey was successful.");

                            // blur
                            if (debug) Log.Debug ($"Will blur thumbnail now.");

                            ALVITIA.Skia.ImageBlur.MakeBlur (buf_smaller);
                            if (debug) Log.Debug ($"Blur was successful.");

                            // Despite the variable's name, this value is the first line of the
                            // text drawn onto the thumbnail, not encoded image data.
                            thumbnail_base64 = "sync with wifi to upload full size photo";
                        }
                        else
                        {
                            if (debug) Log.Debug ($"Jpeg could not be decoded.");
                            Log.Warning ("Thumbnail processing: original file could not be decoded: " + thumbnail_pending_path_original_file);

                            // With both values at 200 the same formula gives a 200x200 thumbnail.
                            // Its newly allocated byte array is all zeros and gets only the
                            // overlay text.
                            var orig_width = 200;
                            var orig_height = 200;

                            var thumb_width = 200;
                            var thumb_height = orig_height * thumb_width / orig_width;

                            if (debug) Log.Debug ($"The thumbnail dimensions were calculated: {thumb_width}x{thumb_height} ");
                                
                            // Create small ByteArray
                            buf_smaller = new ImageBuffer (new ImageData { ByteArray = new byte[4*thumb_width*thumb_height]}, thumb_width, thumb_height);

                            if (debug) Log.Debug ($"The image buffer for the thumbnail was allocated.");

                            thumbnail_base64 = "full size photo could not be decoded";
                        }

                        // The overlay text gets the app title, the build version, the current user
                        // name and the current UTC time, each on its own line after a blank line.
                        if (debug) Log.Debug ($"Will add additional text now.");

                        // Add additional text
                        thumbnail_base64 = thumbnail_base64 + "\n\n" + global::Platform.ApplicationDetails.AppTitleShort + "\n" + global::Platform.MSBuild.AppVersionBuild + "\n" + this._wrapper.AuthenticationDetails.CurrentUser.user_name_default + "\n" + UnixTimestamp.Now.FormatInternational (localtime: false, timezone_code: "") + " UTC";

                        if (debug) Log.Debug ($"Will start font rendering now.");

                        // Lays out the text with word wrap at offset (5, 5) within the thumbnail's
                        // size, in size 9 at the given colour. Each glyph is handed to the
                        // callback, which draws it straight into buf_smaller without clipping.
                        PrimitiveFontRendering.DrawText (
                            wrapper: this._wrapper,
                            buffer_width: buf_smaller.Width,
                            buffer_height: buf_smaller.Height,
                            offset: new DrawPointI (5, 5),
                            max_size_nullable: default,
                            text: thumbnail_base64,
                            typeface: DrawTypeface.DEFAULT,
                            font_size: 9,
                            font_color: (DrawColor) Color.FromHex ("#DBFF7F"),
                            line_break_mode: LineBreakMode.WordWrap,
                            alignment_horizontal: TextAlignment.Start,
                            draw_character: (offset, character, typeface, font_size, font_color) =>
                            {
                                PrimitiveFontRendering.DrawCharacter (
                                    wrapper: this._wrapper,
                                    buffer: buf_smaller,
                                    offset: offset,
                                    clip_area_nullable: null,
                                    character: character,
                                    typeface: typeface,
                                    font_size: font_size,
                                    font_color: font_color
                                );
                            });
                        if (debug) Log.Debug ($"Font rendering was successful.");

                        if (debug) Log.Debug ($"Will start bmp encoder now.");

                        // The overlaid thumbnail is encoded as BMP bytes, which are the data that
                        // gets gzipped next.
                        ALVITIA.Skia.BmpEncoder.Encode(buf_smaller, out byte[] thumbnail_byte_array);
                        if (debug) Log.Debug ($"Bmp encoder was successful.");

                        if (debug) Log.Debug ($"Now we create a memory stream which is going to be used as the base stream for the gzip stream.");

                        string thumbnail_base64_gzipped;
                        using (var thumbnail_ms = new MemoryStream())
                        {
                            if (debug) Log.Debug ($"Now the gzip stream will be created based on the memory stream.");
                            // leaveOpen keeps the memory stream usable after the gzip stream is
                            // disposed. That disposal writes the final compressed block, so
                            // ToArray must run after the inner using ends or the data would be cut
                            // short.
                            using (var thumbnail_gzip = new GZipStream(thumbnail_ms, CompressionMode.Compress, leaveOpen: true))
                            {
                                if (debug) Log.Debug ($"The streams were created. Write the thumbnail byte data to the gzip stream.");
                                thumbnail_gzip.Write (thumbnail_byte_array, 0, thumbnail_byte_array.Length);
                                if (debug) Log.Debug ($"Data was written.");
                            }
                            if (debug) Log.Debug ($"The gzip stream was disposed. The memory streams length is now: {thumbnail_ms.Length}. Try to get memory stream byte array now. ");

                            var thumbnail_gzipped_byte_array = thumbnail_ms.ToArray ();
                            if (debug) Log.Debug ($"The byte arrays length is {thumbnail_gzipped_byte_array.Length}. Will try to convert to base64 now.");

                            // Base64 text has no quotes or backslashes, so it can replace the
                            // placeholder inside the JSON without further escaping.
                            thumbnail_base64_gzipped = Convert.ToBase64String (thumbnail_gzipped_byte_array);
                            if (debug) Log.Debug ($"Base64 conversion was successful. Length of base64 string is: {thumbnail_base64_gzipped.Length}.");
                            if (debug) Log.Debug ($"Will dispose of memory stream now.");
                        }

                        if (debug) Log.Debug ($"Memory stream was successfully disposed.");

                        // If the placeholder is absent, Replace leaves the JSON unchanged, and it
                        // is still written and the pending pair still deleted.
                        var json = File.ReadAllText (thumbnail_pending_path_queue_row);
                        json = json.Replace (QueueBaseFileHandler<TFileModel>.THUMBNAIL_PLACEHOLDER, thumbnail_base64_gzipped);

                        if (debug) Log.Debug ($"Successfully replaced thumbnail placeholder.");

                        // The JSON is written to QueueRowHandler's queued directory under the same
                        // file name, for example "42.json"; File.WriteAllText overwrites a file
                        // already there.
                        File.WriteAllText (Path.Combine (QueueRowHandler.Get (this._window_context, this._server_id).GetDirectoryQueued (), Path.GetFileName (thumbnail_pending_path_queue_row)), json);
                        if (debug) Log.Debug ($"Written queue row file.");

                        // The pending pair is deleted only after the write succeeds; a failure
                        // earlier leaves both files for a later run.
                        File.Delete (thumbnail_pending_path_queue_row);
                        File.Delete (thumbnail_pending_path_original_file);
                        if (debug) Log.Debug ($"Deleted thumbnail pending files.");
                    }
                    catch (Exception e)
                    {
                        // Rethrowing ends the whole loop, so the remaining files and this file's
                        // closing collection are skipped until the next call.
                        Log.Information ($"Thumbnail processing: failed: thumbnail_pending_path_original_file = {thumbnail_pending_path_original_file} \n\n{e}");
                        throw;
                    }

                    // One more compacting collection after each file, so memory from one image is
                    // freed before the next is decoded.
                    GCSettings.LargeObjectHeapCompactionMode = GCLargeObjectHeapCompactionMode.CompactOnce;
                    GC.Collect ();
                    GC.WaitForPendingFinalizers ();
                }
            }
        }

        /// <summary>
        /// Same ".original" filter as processing uses. Any listing error is logged and gives an
        /// empty array, so callers such as counters never see an exception.
        /// </summary>
        public string[] ListFilesThumbnailsPending()
        {
            try {
                return this._wrapper.Get <IStorageDirectoryService> ().ListFiles (
                    this.GetDirectoryThumbnailPending ()).Where (f => f.EndsWith (".original")).ToArray();
            }
            catch (Exception e)
            {
                Log.Error (e);
                return new string[0];
            }
        }

        public FileQueued[] ListFilesQueued()
        {
            try {
                // Wraps every queued file whose name does not end in "json" as a FileQueued;
                // errors are logged and give an empty array.
                return this._wrapper.Get <IStorageDirectoryService> ().ListFiles (
                    this.GetDirectoryQueued ()).Where (f => !f.EndsWith ("json")).Select (f => new FileQueued (this._wrapper, this, f)).ToArray();
            }
            catch (Exception e)
            {
                Log.Error (e);
                return new FileQueued[0];
            }
        }

        public FileUploaded[] ListFilesUploaded()
        {
            try {
                // Same filter as the queued listing, applied to the uploaded directory and wrapped
                // as FileUploaded.
                return this._wrapper.Get <IStorageDirectoryService> ().ListFiles (
                    this.GetDirectoryUploaded ()).Where (f => !f.EndsWith ("json")).Select (f => new FileUploaded (this._wrapper, this, f)).ToArray();
            }
            catch (Exception e)
            {
                Log.Error (e);
                return new FileUploaded[0];
            }
        }

        /// <summary>
        /// Deletes uploaded files whose timestamp is more than 30 days before now. A file stamped
        /// 31 days ago is removed, while one stamped 29 days ago or with no timestamp is kept.
        /// TryDelete's result is not checked.
        /// </summary>
        public void DeleteOldFilesUploaded()
        {
            var uploaded_files = this.ListFilesUploaded ();

            var minimum_timestamp = UnixTimestamp.Now - TimeSpan.FromDays (30);

            foreach (var file_uploaded in uploaded_files)
            {
                var timestamp = file_uploaded.GetTimestamp ();

                if (timestamp.IsNotNull ()
                    && timestamp < minimum_timestamp)
                {
                    Log.Warning ("Delete old uploaded asset: " + file_uploaded.FullPath + " (timestamp: " + timestamp.FormatInternational (localtime: false, timezone_code: "") + ")");
                    this._wrapper.Get <IStorageFileService> ().TryDelete (file_uploaded.FullPath);
                }
            }
        }

        /// <summary>
        /// Moves the photo into the queued directory, naming it from the row id as a number plus
        /// the extension, for example id 42 with the default gives "42.jpg". TryMove's result is
        /// not checked, so a FileQueued for the destination is returned either way.
        /// </summary>
        private FileQueued _saveFileData(RowIdentifier id, PhotoSavedEventArgs photo_args, string extension = "jpg")
        {
            var file_uploaded = Path.Combine (
                this.GetDirectoryQueued (), $"{(long)id}.{extension}");

            this._wrapper.Get <IStorageFileService> ().TryMove (photo_args.FullPath, file_uploaded);

            // Marks the queued file so platform backups skip it.
            this._wrapper.Get <IStorageFileService> ().SetSkipBackupAttribute (file_uploaded, skip_backup: true);

            return new FileQueued (this._wrapper, this, file_uploaded);
        }
    }
}
