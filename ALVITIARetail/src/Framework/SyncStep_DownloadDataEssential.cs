/*
 * Downloads rows of a short fixed list of tables from one server as a sync step with up to five
 * tries. The constructor builds loggers via SyncService_DownloadData.PrepareLogger and sets the
 * logger factor to 0 when the server has row downloads off, matching the first skip in _runAsync.
 * _runAsync skips on that flag, on missing authentication for this server, or on connectivity that
 * is not Ok, and returns any value from _failOnConnectivityErrorAsync as is. Otherwise
 * SyncService_DownloadData runs with the table list below, and its status becomes the step result.
 */
using System.Collections.Immutable;
using System.Linq;
using System.Threading.Tasks;

using ALVITIA.Standard;

using Log = ALVITIA.Logging.Log;

namespace ALVITIA.Framework
{
	public sealed class SyncStep_DownloadDataEssential : SyncStep
	{
		public SyncStep_DownloadDataEssential(SyncLoggerCollection logger, Server server) : base (logger, server)
		{
			_loggers = SyncService_DownloadData.PrepareLogger(logger);

			if (!_server.DownloadRows)
				logger.Factor = 0;
		}

		readonly ImmutableArray<SyncLogger> _loggers;

		public override ImmutableArray<(string, SyncLoggerCollection)> GetLoggers ()
			=> _loggers.Select (l => l.GetParent ()).Select (lc => (msg: lc.GetOwnMessage (), lc: lc)).ToImmutableArray ();

		public override int GetMaxTries ()
			=> 5;

		protected override async Task<SyncStepAttemptResult> _runAsync (SyncProcessCancellation cancellation, SyncStepAttemptDiagnostics diag_step_attempt)
		{
			if (!_server.DownloadRows)
			{
				diag_step_attempt.Info ("Skip: server is not configured for row downloads");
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

			var service = new SyncService_DownloadData (_window_context, _server, cancellation, _loggers, ESSENTIAL_TABLES);
			var result = await service.ExecuteAsync (diag_step_attempt);
			return new SyncStepAttemptResult (result);
		}

		/// <summary>
		/// Passed unchanged to SyncService_DownloadData as the table list for this step.
		/// </summary>
		static readonly string[] ESSENTIAL_TABLES =
		{
			"user",
			"user2tenant",
			"_legal",
			"_legal_consent",

			"tourplanner_tour",
			"tourplanner_plan",

			"operation_group",

			"list"
		};
	}
}
