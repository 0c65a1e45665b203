/*
 * Downloads files for one server as a sync step that gets a single try. The logger factor is set
 * to 0 when the server has file downloads turned off. _runAsync skips in that case, when the user
 * is not authenticated on this server, or when connectivity is not Ok. Otherwise
 * IFilesByGuidService.DownloadFilesAsync does the work with this step's logger collection, and its
 * result is returned directly.
 */
using System.Collections.Immutable;
using System.Threading.Tasks;

using ALVITIA.Standard;

using Log = ALVITIA.Logging.Log;

namespace ALVITIA.Framework
{
	public sealed class SyncStep_DownloadFile : SyncStep
	{
		public SyncStep_DownloadFile (SyncLoggerCollection logger, Server server) : base (logger, server)
		{
			if (!_server.DownloadFiles)
				logger.Factor = 0;
		}

		/// <summary>
		/// Shows a German label when the app language is "DE" and an English one for any other
		/// language.
		/// </summary>
		public override ImmutableArray<(string, SyncLoggerCollection)> GetLoggers ()
			=> new[] { (msg: _wrapper.GetLanguage () == "DE" ? "Bilder herunterladen" : "Download pictures", lc: _logger) }.ToImmutableArray ();

		public override int GetMaxTries ()
			=> 1;

		protected override async Task<SyncStepAttemptResult> _runAsync (SyncProcessCancellation cancellation, SyncStepAttemptDiagnostics diag_step_attempt)
		{
			if (!_server.DownloadFiles)
			{
				diag_step_attempt.Info ("Skip: server is not configured for file downloads");
				return new SyncStepAttemptResult (SyncStepAttemptResultStatus.Skipped);
			}

			// not every server needs to be downloaded - it must be authenticated first
			if (!_server.IsAuthenticated (_wrapper))
			{
				diag_step_attempt.Info ("Skip: user is not authenticated on that specific server");
				return new SyncStepAttemptResult (SyncStepAttemptResultStatus.Skipped);
			}

			var con_result = await _failOnConnectivityErrorAsync (diag_step_attempt);

			if (con_result.HasValue)
				return con_result.Value;

			var connectivity = await _getConnectivityAsync (diag_step_attempt);

			if (!connectivity.Ok)
				return new SyncStepAttemptResult (SyncStepAttemptResultStatus.Skipped);

			return await _wrapper.Get<IFilesByGuidService> ().DownloadFilesAsync (_server, _logger, cancellation, diag_step_attempt);
		}
	}
}
