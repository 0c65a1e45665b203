/*
 * Replaces the local database with a compressed copy prepared on a server, as one sync step not
 * bound to a single server. _runAsync first requires probable internet access and uploads logs to
 * every server that allows it. It then asks servers in ServerId order for a prepared database URL
 * and downloads the file. The download is decompressed with lzip into a second file, which
 * replaces the persistent connection's database while device activity states mark the replacement.
 * Each phase reports to its own child logger, and a missing URL, a decompression error or an
 * invalid result ends the step with an exception.
 */
using System;
using System.Threading.Tasks;

using ALVITIA;
using ALVITIA.Network.Http;
using ALVITIA.Standard;

using Log = ALVITIA.Logging.Log;
using System.Collections.Immutable;
using System.Linq;
using ALVITIA.Compression;
using ALVITIA.Zlib;
using System.IO;
using Newtonsoft.Json;

namespace ALVITIA.Framework
{
	public sealed class SyncStep_DownloadPreparedDatabase : SyncStep
	{
		/// <summary>
		/// Shape of the JSON reply from download-prepared-database; only a reply whose result is
		/// "success" with a non-empty url is accepted, and total_size drives the download and
		/// decompress progress.
		/// </summary>
		private class PreparedDatabaseState
		{
			[JsonProperty ("result")]
			public string result { get; set; }

			[JsonProperty ("url")]
			public string url { get; set; }

			[JsonProperty ("reason")]
			public string reason { get; set; }

			[JsonProperty ("total_size")]
			public long total_size { get; set; }
		}

		public SyncStep_DownloadPreparedDatabase (SyncLoggerCollection logger)
			: base (logger, null)
		{
			// Each phase gets its own child collection with factor 1 and a single logger inside
			// it; the upload-log collection is not returned by GetLoggers.
			_l_upload_logs = (_lc_upload_logs = logger.CreateChildCollection (factor: 1)).CreateChild (factor: 1);
			_l_download = (_lc_download = logger.CreateChildCollection (factor: 1)).CreateChild (factor: 1);
			_l_decompress = (_lc_decompress = logger.CreateChildCollection (factor: 1)).CreateChild (factor: 1);
			_l_encrypt = (_lc_encrypt = logger.CreateChildCollection (factor: 1)).CreateChild (factor: 1);
		}

		private readonly SyncLoggerCollection _lc_upload_logs;
		private readonly SyncLoggerCollection _lc_download;
		private readonly SyncLoggerCollection _lc_decompress;
		private readonly SyncLoggerCollection _lc_encrypt;

		private readonly SyncLogger _l_upload_logs;
		private readonly SyncLogger _l_download;
		private readonly SyncLogger _l_decompress;
		private readonly SyncLogger _l_encrypt;

		/// <remarks>For tests!</remarks>
		public static bool IS_DISABLED_FOR_TESTS = false;

		public override ImmutableArray<(string, SyncLoggerCollection)> GetLoggers ()
			=> new[]
			{
				(msg: _wrapper.GetLanguage () == "DE" ? "Datenbank herunterladen" : "Download database", lc: _lc_download),
				(msg: _wrapper.GetLanguage () == "DE" ? "Datenbank entpacken" : "Decompress database", lc: _lc_decompress),
				(msg: _wrapper.GetLanguage () == "DE" ? "Datenbank verschlüsseln" : "Encrypt database", lc: _lc_encrypt)
			}.ToImmutableArray ();

		protected override async Task<SyncStepAttemptResult> _runAsync (SyncProcessCancellation cancellation, SyncStepAttemptDiagnostics diag_step_attempt)
		{
			// check connectivity
			var pingservice = _wrapper.Get<PingService> ();
			// Runs before the test switch, so an offline device throws even when the step is
			// disabled for tests.
			if (!pingservice.IsOnlineProbably ())
				throw new Exception ("#no internet connection".Translate ());

			if (IS_DISABLED_FOR_TESTS)
			{
				diag_step_attempt.Info ("disabled for tests");
				return new SyncStepAttemptResult (SyncStepAttemptResultStatus.Success);
			}

			// upload logs
			{
				foreach (var server in _wrapper.Get<ServerService> ().GetAll ())
				{
					if (!server.UploadLogs)
						continue;

					// A failed upload is only logged, so one server's error stops neither the
					// other uploads nor the database download.
					try
					{
						var service2 = new SyncService_UploadLog (_window_context, server, cancellation, _l_upload_logs);
						await service2.ExecuteAsync (diag_step_attempt);
					}
					catch (Exception ex)
					{
						diag_step_attempt.Error ($"Upload logs before database download failed: {ex}");
					}

				}
			}

			var dastate_svc = _wrapper.HandleDeviceActivities ();

			_l_download.PushMessage ("Look for database on server");

			diag_step_attempt.Info ("Download prepared database url...");

			// Returns null when no server offered a usable URL, and server_db is then null as
			// well.
			var ids_url = _getPreparedDatabaseUrl (_wrapper, out Server server_db);

			if (ids_url == null)
			{
				TrackingService.Track (TrackingState.Info, "SYNC", "DATABASE_FILE", "none available");

				diag_step_attempt.Info ("No prepared database url found!");
				diag_step_attempt.Info ("Continue with full sync.");
				throw new Exception ("No prepared database found!");
			}

			TrackingService.Track (TrackingState.Info, "SYNC", "DATABASE_FILE", "download");

			diag_step_attempt.Info ("A prepared database url was found: " + ids_url.url);
			_l_download.PushMessage ("Download database...");

			diag_step_attempt.Info ("Download prepared database NOW!");
			string fn_filedownload = Path.Combine (_wrapper.Get<IStoragePathService> ().GetExternalAppDirectory (), "downloaded.sqlite.compressed");

			diag_step_attempt.Info ("Download prepared database to: " + fn_filedownload);

			long lastBytesSent = 0;
			// The callback reports only after more than 50000 bytes beyond the last report and
			// clamps a count above total_size + 1 to total_size; with total_size 1,000,000, a
			// count of 1,200,000 shows as 1000 KB of 1000 KB.
			HttpDownloadHelper.DownloadWithProgress (_wrapper, 3, server_db.ServerId, ids_url.url, fn_filedownload, (long i) =>
			{
				if (i > lastBytesSent + 50000)
				{
					if (i / (ids_url.total_size + 1.0) > 1)
						i = (long)(ids_url.total_size * 1.0);

					lastBytesSent = i;

					_l_download.PushProgress (i, ids_url.total_size);
					_l_download.PushMessage ($"Download database: {i / 1000} KB of {ids_url.total_size / 1000} KB");
				}
			});

			diag_step_attempt.Info ("Downloading of prepared database is finished.");
			_l_download.Finish ();

			_l_decompress.PushMessage ("Decompress database...");
			string fn_filetoreplace = Path.Combine (_wrapper.Get<IStoragePathService> ().GetExternalAppDirectory (), "downloaded.sqlite");
			diag_step_attempt.Info ("Decompessing prepared database to: " + fn_filetoreplace);

			try
			{
				using (var input = new LZipStream (File.OpenRead (fn_filedownload), CompressionMode.Decompress))
				using (var output = File.Create (fn_filetoreplace))
				{
					int copied_size = 0;
					// The decompressed size is unknown, so progress targets 5.5 times the
					// downloaded total_size and caps copied_size there; a 2,000,000-byte download
					// gives a target of 11,000,000 bytes, shown as 11000 KB.
					int out_file_size = (int)(ids_url.total_size * 5.5);

					// Copies in 512 KiB chunks until Read returns 0.
					var buffer = new byte[1024 * 1024 / 2];
					int read;
					while ((read = input.Read (buffer, 0, buffer.Length)) > 0)
					{
						output.Write (buffer, 0, read);
						copied_size += read;
						if (copied_size > out_file_size) copied_size = out_file_size;
						_l_decompress.PushProgress (copied_size, out_file_size);
						_l_decompress.PushMessage ($"Decompress database: {copied_size / 1000} KB of {out_file_size / 1000} KB");
					}
				}
			}
			catch (Exception ex)
			{
				// On failure the error is logged, shown to the user in a message box and rethrown,
				// and both temporary files stay on disk because the deletes below are not reached.
				diag_step_attempt.Error ($"Decompessing failed: {ex}");
				Dialogs.OpenMessageBox (_window_context, $"Decompessing failed:\n\n{ex}");
				throw;
			}
			diag_step_attempt.Info ("Decompessing of prepared database is finished.");
			_l_decompress.Finish ();

			// replace the database
			var act = dastate_svc.AddActivityState (DeviceActivityState.REPLACING_DATABASE);
			// Both activity states are removed in the finally block, whether the replacement
			// succeeds or throws.
			var act2 = dastate_svc.AddActivityState (DeviceActivityState.LOCKED_READ_WRITE | DeviceActivityState.LOCKED);
			try
			{
				_l_encrypt.PushMessage ("Encrypt database...");

				// The watchdog can not handle this because it is synchronous - so do it manually!
				bool encryption_finished = false;
				// Fills the encrypt progress from 0 toward 30000 in steps of 100 every 100 ms,
				// about 30 seconds at most, stopping early once encryption_finished is set; the
				// task is not awaited.
				Task.Run (async () =>
				{
					const int max = 1000 * 30 * 1;
					for (int i = 0; i < max; i += 100)
					{
						if (encryption_finished)
							break;

						_l_encrypt.PushProgress (i, max);
						await Task.Delay (100);
					}

					_l_encrypt.Finish ();
				}).Forget ();

				TrackingService.Track (TrackingState.Info, "SYNC", "DATABASE_FILE", "encrypt");
				diag_step_attempt.Info ("Start ReplaceDatabase...");
				diag_step_attempt.AddChild (out SyncTaskDiagnostics task_replace);
				task_replace.Title = "Replace database";

				try
				{
					using var d = task_replace.TrackNetTime ();
					task_replace.Info ($"Database.Of (_wrapper) = {Database.Of (_wrapper)}");
					task_replace.Info ($"Database.Of (_wrapper).GetPersistentConnection (options: default) = {Database.Of (_wrapper).GetPersistentConnection ()}");
					// ReplaceDatabase takes the decompressed file, not the compressed download.
					Database.Of (_wrapper).GetPersistentConnection ().ReplaceDatabase (fn_filetoreplace);
				}
				catch (Exception ex)
				{
					task_replace.Error ($"{ex}");
					throw;
				}
				diag_step_attempt.Info ("Stop ReplaceDatabase.");

				DatabaseSetup.HasValidDatabase (_wrapper);

				diag_step_attempt.Info ("Delete temporary database: " + fn_filetoreplace);
				// Temporary files are deleted only after a successful replacement.
				_wrapper.Get<IStorageFileService> ().TryDelete (fn_filetoreplace);
				_wrapper.Get<IStorageFileService> ().TryDelete (fn_filedownload);

				// Setting the flag ends the progress loop, and Finish is also called here so the
				// logger completes even while the loop is still waiting.
				encryption_finished = true;
				_l_encrypt.Finish ();
			}
			finally
			{
				dastate_svc.RemoveActivityState (act);
				dastate_svc.RemoveActivityState (act2);
			}

			// Checked after the activity states are cleared; an invalid database is tracked as
			// failed and throws.
			if (!DatabaseSetup.HasValidDatabase (_wrapper))
			{
				TrackingService.Track (TrackingState.Info, "SYNC", "DATABASE_FILE", "failed");

				diag_step_attempt.Error ("no prepared database could be downloaded");
				throw new Exception ("No valid prepared database could be downloaded.");
			}

			TrackingService.Track (TrackingState.Info, "SYNC", "DATABASE_FILE", "success");

			return new SyncStepAttemptResult (SyncStepAttemptResultStatus.Success);
		}

		private static PreparedDatabaseState _getPreparedDatabaseUrl (Wrapper wrapper, out Server out_prepared_database_server)
		{
			// Servers are asked in ascending ServerId order and the first usable reply wins;
			// request or parse errors are logged and the next server is tried.
			foreach (var server in wrapper.Get<ServerService> ().GetAll ().OrderBy (s => s.ServerId))
			{
				try
				{
					var request = ZendHelper.BuildRequest (wrapper, server, "app", "api", "download-prepared-database", false, false, false);
					// Allows up to ten minutes in total and requests lzip compression, matching
					// the LZipStream used for decompression.
					request.LowSpeedLimit = (10, 15);
					request.TotalTimeoutMilliseconds = 10 * 60 * 1000; // 10 minutes
					request.AddParam ("compression", "lzip");
					using (var response = request.Post ())
					{
						string str_result = response.ReadAsString ();
						Log.Debug ("response: {0}", str_result);
						var prepared_database_state = str_result.FromJson<PreparedDatabaseState> ();

						if (prepared_database_state != null)
						{
							if (prepared_database_state.result == "success"
								&& !string.IsNullOrEmpty (prepared_database_state.url))
							{
								out_prepared_database_server = server;
								return prepared_database_state;
							}
						}
					}
				}
				catch (Exception ex)
				{
					Log.Error (ex);
				}
			}

			out_prepared_database_server = null;
			return null;
		}
	}
}
