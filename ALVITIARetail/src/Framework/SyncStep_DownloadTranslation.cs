/*
 * Downloads translation files during sync, skipping any server whose ProjectName is "account" and
 * setting that logger's factor to 0 in the same case. It runs when connectivity is Ok or only
 * NotAuthenticated, so login is not required, and any other state skips.
 */
using System.Collections.Immutable;
using System.Threading.Tasks;

using ALVITIA.Standard;

namespace ALVITIA.Framework
{
	public sealed class SyncStep_DownloadTranslation : SyncStep
	{
		public SyncStep_DownloadTranslation (SyncLoggerCollection logger, Server server) : base (logger, server)
		{
			_l = logger.CreateChild (factor: 1);

			if (_server.ProjectName == "account")
				logger.Factor = 0;
		}

		readonly SyncLogger _l;

		public override ImmutableArray<(string, SyncLoggerCollection)> GetLoggers ()
			=> new[] { (msg: _wrapper.GetLanguage () == "DE" ? "Texte herunterladen" : "Download translations", lc: _logger) }.ToImmutableArray ();

		protected override async Task<SyncStepAttemptResult> _runAsync (SyncProcessCancellation cancellation, SyncStepAttemptDiagnostics diag_step_attempt)
		{
			// not every server has translations in standalone version
			if (_server.ProjectName == "account")
			{
				diag_step_attempt.Info ("Skip on account server");
				return new SyncStepAttemptResult (SyncStepAttemptResultStatus.Skipped);
			}

			var con_result = await _failOnConnectivityErrorAsync (diag_step_attempt);

			if (con_result.HasValue)
				return con_result.Value;

			var connectivity = await _getConnectivityAsync (diag_step_attempt);
			if (connectivity.Ok || connectivity.NotAuthenticated)
			{
				// DownloadPoFiles is called synchronously and its outcome is not inspected, so the
				// step reports Success unless it throws.
				_wrapper.Get<ITranslationAssetService> ().DownloadPoFiles (_window_context, _l, diag_step_attempt);
				return new SyncStepAttemptResult (SyncStepAttemptResultStatus.Success);
			}

			return new SyncStepAttemptResult (SyncStepAttemptResultStatus.Skipped);
		}
	}
}
