using ALVITIA.Models;
using System;
using System.Collections.Immutable;
using System.Threading.Tasks;

namespace ALVITIA.Framework
{
	/// <summary>
	/// Upload pending log rows.
	/// </summary>
	public sealed class SyncStep_UploadLog : SyncStep
	{
		private readonly SyncLogger _l;

		public SyncStep_UploadLog(SyncLoggerCollection logger, ALVITIA.Standard.Server server) : base(logger, server)
		{
			this._l = logger.CreateChild(1);

			// A zero factor removes this step from overall progress when the server takes no logs;
			// unlike other uploads, no work count scales it.
			if (!this._server.UploadLogs)
			{
				logger.Factor = 0;
			}
		}

		public override ImmutableArray<(string, SyncLoggerCollection)> GetLoggers()
		{
			return ImmutableArray.ToImmutableArray(new[]
			{
				(this._wrapper.GetLanguage() == "DE" ? "Protokolle hochladen" : "Upload logs", this._logger),
			});
		}

		protected override async Task<SyncStepAttemptResult> _runAsync(SyncProcessCancellation cancellation, SyncStepAttemptDiagnostics diag_step_attempt)
		{
			if (!this._server.UploadLogs)
			{
				diag_step_attempt.Info("Skip: server is not configured for log uploads");

				return new SyncStepAttemptResult(SyncStepAttemptResultStatus.Skipped);
			}

			var fe = await this._failOnConnectivityErrorAsync(diag_step_attempt);
			if (fe != null)
			{
				return fe.Value;
			}

			var connectivity = await this._getConnectivityAsync(diag_step_attempt);
			// Logs are still sent when the connection is not secure or the user is not
			// authenticated; only other connectivity states skip.
			if (connectivity.Ok ||
			    connectivity.NotSecure ||
			    connectivity.NotAuthenticated)
			{
				// Compare time with server before the first upload, because the log upload never uploads
				// server sync queue items. Therefore logs can always be uploaded, even if the device
				// is configured to use the wrong time.
				var isTimeOkay = true;
				TimeHelper.FetchServerTime(
					this._wrapper,
					action_error: (msg, server_time, local_time, diff_ms) =>
					{
						// Captured by the callback so the time check outcome can override the
						// upload result later.
						isTimeOkay = false;
					
						diag_step_attempt.Error(msg);
						TimeHelper.ReportError(this._window_context, (msg, server_time, local_time, diff_ms));
					});
				
				// Logs are uploaded even when the clock is off, so the error report itself reaches
				// the server.
				var result_status = await new SyncService_UploadLog(this._window_context, this._server, cancellation, this._l).ExecuteAsync(diag_step_attempt);
				var result = new SyncStepAttemptResult(result_status);
				// A wrong device clock turns even a successful log upload into a fatal error.
				if (!isTimeOkay)
				{
					// Fatal error → trigger user to restart app and select correct time on daemon
					result.ResultStatus = SyncStepAttemptResultStatus.FatalError;
				}
				return result;
			}
			return new SyncStepAttemptResult(SyncStepAttemptResultStatus.Skipped);
		}
	}
}
