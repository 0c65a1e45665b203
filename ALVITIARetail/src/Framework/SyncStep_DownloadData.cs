/*
 * Step that pulls data rows from one server through SyncService_DownloadData, allowing up to five
 * attempts. It is skipped when the server isn't set up for row downloads or the user isn't
 * authenticated there, and it returns a retryable result when connectivity is unusable. The
 * download runs only when connectivity is fully OK, and the service's outcome becomes the attempt
 * result.
 */
using System;

using System.Collections.Immutable;
using System.Linq;
using System.Threading.Tasks;

using ALVITIA;
using ALVITIA.Forms;
using ALVITIA.Standard;

using static ALVITIA.TranslationExtensions;

namespace ALVITIA.Framework
{
	public sealed class SyncStep_DownloadData : SyncStep
	{
		readonly ImmutableArray<SyncLogger> _loggers;

		public SyncStep_DownloadData(SyncLoggerCollection logger, Server server)
		: base(logger, server)
		{
			// The per-part loggers come from the download service, which builds them from this
			// step's collection.
			_loggers = SyncService_DownloadData.PrepareLogger(logger);

			if(_server.DownloadRows == false)
			{
				logger.Factor = 0; // don't factor in if we don't even download rows
			}
		}

		public override ImmutableArray<(string, SyncLoggerCollection)> GetLoggers()
		{
			// This yields one progress section per parent collection of those loggers, each
			// labelled with that collection's own message.
			return _loggers
				.Select(x => x.GetParent())
				.Select(lc => (lc.GetOwnMessage(), lc))
				.ToImmutableArray();
		}

		public override int GetMaxTries()
		{
			return 5;
		}

		protected override async Task<SyncStepAttemptResult> _runAsync(SyncProcessCancellation cancellation, SyncStepAttemptDiagnostics diag_step_attempt)
		{
			// download data

			if(_server.DownloadRows == false)
			{
				diag_step_attempt.Info("Skip: server is not configured for row downloads");
				return new SyncStepAttemptResult(SyncStepAttemptResultStatus.Skipped);
			}

			if(_server.IsAuthenticated(_wrapper) == false)
			{
				diag_step_attempt.Info("Skip: user is not authenticated on that specific server");
				return new SyncStepAttemptResult(SyncStepAttemptResultStatus.Skipped);
			}

			var diag_connectivity_attempt2 = await _failOnConnectivityErrorAsync(diag_step_attempt);
			if(diag_connectivity_attempt2 != null)
			{
				return diag_connectivity_attempt2.Value;
			}

			var diag_connectivity = await _getConnectivityAsync(diag_step_attempt);
			// This step is stricter than the config step: unauthenticated or not-secure
			// connectivity leads to Skipped.
			if(diag_connectivity.Ok)
			{
				var service_download_data = new SyncService_DownloadData(_window_context, _server, cancellation, _loggers, Array.Empty<string>());
				var result = await service_download_data.ExecuteAsync(diag_step_attempt);
				return new SyncStepAttemptResult(result);
			}
			else
			{
				return new SyncStepAttemptResult(SyncStepAttemptResultStatus.Skipped);
			}
        }
    }
}
