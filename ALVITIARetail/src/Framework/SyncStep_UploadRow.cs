/*
 * A sync step that uploads pending rows for one server through SyncService_UploadRow. The
 * constructor weights the logger by the pending work, or zeroes it when row uploads are off.
 * _runAsync checks, in order, the upload setting, authentication, an earlier connectivity error
 * and current connectivity, and only then runs the upload.
 */
using System.Collections.Immutable;
using System.Threading.Tasks;

namespace ALVITIA.Framework
{
	/// <summary>
	/// Upload pending rows.
	/// </summary>
	public sealed class SyncStep_UploadRow : SyncStep
	{
		private readonly SyncLogger _l;

		public SyncStep_UploadRow(SyncLoggerCollection logger, ALVITIA.Standard.Server server) : base(logger, server)
		{
			this._l = logger.CreateChild(1);

			if (!this._server.UploadRows)
			{
				// A zero Factor gives this step no share, and returning early skips counting work
				// that will not be done.
				logger.Factor = 0;

				return;
			}

			// Factor is multiplied rather than set, so an existing factor of 2 with 10 units of
			// work becomes 20.
			logger.Factor *= SyncService_UploadRow.GetAmountOfWork(this._window_context, this._server);
		}

		public override ImmutableArray<(string, SyncLoggerCollection)> GetLoggers()
		{
			return ImmutableArray.ToImmutableArray(new[]
			{
				(this._wrapper.GetLanguage() == "DE" ? "Daten hochladen" : "Upload data", this._logger),
			});
		}

		protected override async Task<SyncStepAttemptResult> _runAsync(SyncProcessCancellation cancellation, SyncStepAttemptDiagnostics diag_step_attempt)
		{
			if (!this._server.UploadRows)
			{
				diag_step_attempt.Info("Skip: server is not configured for row uploads");

				return new SyncStepAttemptResult(SyncStepAttemptResultStatus.Skipped);
			}

			if (!this._server.IsAuthenticated(this._wrapper))
			{
				diag_step_attempt.Info("Skip: user is not authenticated on that specific server");

				return new SyncStepAttemptResult(SyncStepAttemptResultStatus.Skipped);
			}

			// A non-null value from the connectivity error check ends the step with that result
			// unchanged.
			var fe = await this._failOnConnectivityErrorAsync(diag_step_attempt);
			if (fe != null)
			{
				return fe.Value;
			}

			var connectivity = await this._getConnectivityAsync(diag_step_attempt);
			// Any connectivity state other than Ok skips the upload, so no row leaves the device
			// without a fully usable connection.
			if (!connectivity.Ok)
			{
				return new SyncStepAttemptResult(SyncStepAttemptResultStatus.Skipped);
			}

			var result_status = await new SyncService_UploadRow(this._window_context, this._server, cancellation, this._l).ExecuteAsync(diag_step_attempt);
			return new SyncStepAttemptResult(result_status);
		}
	}
}
