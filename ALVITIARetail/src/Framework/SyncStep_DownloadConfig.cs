/*
 * Step that downloads app settings from one server and is skipped on the account project. It first
 * returns a retryable result when connectivity is unusable. It then checks connectivity again and
 * downloads only if the result is OK or merely unauthenticated.
 */
using System;

using System.Collections.Immutable;
using System.Threading.Tasks;

using Newtonsoft.Json;

using ALVITIA;
using ALVITIA.Forms;
using ALVITIA.Standard;

namespace ALVITIA.Framework
{
	public sealed class SyncStep_DownloadConfig : SyncStep
	{
		readonly SyncLogger _l;

		public SyncStep_DownloadConfig(SyncLoggerCollection logger, Server server)
		: base(logger, server)
		{
			_l = logger.CreateChild(1);

			if(_server.ProjectName == "account")
			{
				logger.Factor = 0; // don't factor in; config is not downloaded on the account server
			}
		}

		public override ImmutableArray<(string, SyncLoggerCollection)> GetLoggers()
		{
			return new (string, SyncLoggerCollection)[]
			{
				(_wrapper.GetLanguage() == "DE" ? "Einstellungen herunterladen" : "Download settings", _logger),
			}.ToImmutableArray();
		}

		protected override async Task<SyncStepAttemptResult> _runAsync(SyncProcessCancellation cancellation, SyncStepAttemptDiagnostics diag_step_attempt)
		{
			if(_server.ProjectName == "account")
			{
				diag_step_attempt.Info("Skip on account server");
				return new SyncStepAttemptResult(SyncStepAttemptResultStatus.Skipped);
			}

			var diag_connectivity_attempt1 = await _failOnConnectivityErrorAsync(diag_step_attempt);
			if(diag_connectivity_attempt1 != null)
			{
				return diag_connectivity_attempt1.Value;
			}

			var diag_connectivity = await _getConnectivityAsync(diag_step_attempt);
			// A not-secure connection passes the earlier gate but ends up Skipped here instead of
			// downloading.
			if(diag_connectivity.Ok || diag_connectivity.NotAuthenticated)
			{
				// Download is called synchronously, and Success is reported once it returns.
				_wrapper.Get<AppConfigService>().Download(_window_context, _l, this._server);
				return new SyncStepAttemptResult(SyncStepAttemptResultStatus.Success);
			}
			else
			{
				return new SyncStepAttemptResult(SyncStepAttemptResultStatus.Skipped);
			}
        }
    }
}
