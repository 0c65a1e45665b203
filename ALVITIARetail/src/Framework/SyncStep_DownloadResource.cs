/*
 * Downloads resources from one server as a sync step, except on a server whose ProjectName is
 * "account", where the logger factor is 0 and _runAsync skips. Unlike the data downloads, it
 * proceeds when connectivity is Ok or only reports NotAuthenticated, running
 * SyncService_DownloadResource with its own child logger. Any other connectivity state skips.
 */
using System.Collections.Immutable;
using System.Threading.Tasks;

using ALVITIA.Standard;

using Log = ALVITIA.Logging.Log;

namespace ALVITIA.Framework
{
	public sealed class SyncStep_DownloadResource : SyncStep
	{
		public SyncStep_DownloadResource (SyncLoggerCollection logger, Server server) : base (logger, server)
		{
			_l = logger.CreateChild (factor: 1);

			if (_server.ProjectName == "account")
				logger.Factor = 0;
		}

		readonly SyncLogger _l;

		public override ImmutableArray<(string, SyncLoggerCollection)> GetLoggers ()
			=> new[] { (msg: _wrapper.GetLanguage () == "DE" ? "Ressourcen herunterladen" : "Download resources", lc: _logger) }.ToImmutableArray ();

		protected override async Task<SyncStepAttemptResult> _runAsync (SyncProcessCancellation cancellation, SyncStepAttemptDiagnostics diag_step_attempt)
		{
			if (_server.ProjectName == "account")
			{
				diag_step_attempt.Info ("Skip on account server");
				return new SyncStepAttemptResult (SyncStepAttemptResultStatus.Skipped);
			}

			// A value here is a finished result from the connectivity check and is returned as is.
			var con_result = await _failOnConnectivityErrorAsync (diag_step_attempt);

			if (con_result.HasValue)
				return con_result.Value;

			var connectivity = await _getConnectivityAsync (diag_step_attempt);
			if (connectivity.Ok || connectivity.NotAuthenticated)
			{
				var service = new SyncService_DownloadResource (_window_context, _server, cancellation, _l);
				var result = await service.ExecuteAsync (diag_step_attempt);
				return new SyncStepAttemptResult (result);
			}

			return new SyncStepAttemptResult (SyncStepAttemptResultStatus.Skipped);
		}
	}
}
