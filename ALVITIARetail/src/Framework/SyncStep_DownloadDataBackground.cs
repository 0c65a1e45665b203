/*
 * Downloads table rows from one server as a retryable sync step, limited to the table names in its
 * static list. The constructor prepares loggers through SyncService_DownloadData and sets the
 * logger factor to 0 when the server does not download rows. _runAsync skips for the same reason,
 * when the user is not authenticated on that server, or when connectivity is not Ok. Otherwise it
 * hands the server, cancellation, loggers and table list to SyncService_DownloadData and wraps
 * that service's result.
 */
using System.Collections.Immutable;
using System.Linq;
using System.Threading.Tasks;

using ALVITIA.Standard;

using Log = ALVITIA.Logging.Log;

namespace ALVITIA.Framework
{
	public sealed class SyncStep_DownloadDataBackground : SyncStep
	{
		public SyncStep_DownloadDataBackground(SyncLoggerCollection logger, Server server) : base (logger, server)
		{
			_loggers = SyncService_DownloadData.PrepareLogger(logger);

			if (!_server.DownloadRows)
				logger.Factor = 0;
		}

		readonly ImmutableArray<SyncLogger> _loggers;

		/// <summary>
		/// Pairs the parent collection of each prepared logger with that collection's own message.
		/// </summary>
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

			// A value here is a finished result from the connectivity check and is returned
			// unchanged.
			if (con_result.HasValue)
				return con_result.Value;

			var connectivity = await _getConnectivityAsync (diag_step_attempt);

			if (!connectivity.Ok)
				return new SyncStepAttemptResult (SyncStepAttemptResultStatus.Skipped);

			var service = new SyncService_DownloadData (_window_context, _server, cancellation, _loggers, ESSENTIAL_TABLES);
			var result = await service.ExecuteAsync (diag_step_attempt);
			return new SyncStepAttemptResult (result);
		}

		static readonly string[] ESSENTIAL_TABLES =
		{
			"user",
			"user2tenant",
			"acl_group",
			"app_permission_control",
			"app_permission_page",
			"app_message",
			"_legal",
			"_legal_consent",

			"shop",

			"tourplanner_tour",
			"tourplanner_plan",

			"list",

			"app_notification",

			"expression_function"
		};
	}
}
