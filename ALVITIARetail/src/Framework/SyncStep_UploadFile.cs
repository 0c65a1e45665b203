/*
 * A sync step that uploads queued files for one server through SyncService_UploadFile on the File
 * queue table, allowing up to 10 tries. The constructor weights the logger by the pending work, or
 * zeroes it when the server does not upload files. _runAsync checks, in order, the upload setting,
 * authentication, an earlier connectivity error and current connectivity, and only then starts the
 * upload.
 */
using System.Collections.Immutable;
using System.Threading.Tasks;

namespace ALVITIA.Framework
{
	/// <summary>
	/// Upload pending files.
	/// </summary>
	public sealed class SyncStep_UploadFile : SyncStep
	{
		private readonly SyncLogger _l;

		public override int GetMaxTries()
		{
			return 10;
		}

		public SyncStep_UploadFile(SyncLoggerCollection logger, ALVITIA.Standard.Server server) : base(logger, server)
		{
			this._l = logger.CreateChild(1);

			if (!this._server.UploadFiles)
			{
				// A zero Factor gives this step no share, and returning early skips counting work
				// that will not be done.
				logger.Factor = 0;
				
				return;
			}

			// Factor is multiplied rather than set, so an existing factor of 2 with 25 units of
			// work becomes 50.
			logger.Factor *= SyncService_UploadFile.GetAmountOfWork(this._window_context, this._server, SyncUploadQueueFileTable.File);
		}

		public override ImmutableArray<(string, SyncLoggerCollection)> GetLoggers()
		{
			return ImmutableArray.ToImmutableArray(new[]
			{
				(this._wrapper.GetLanguage() == "DE" ? "Dateien hochladen" : "Upload files", this._logger),
			});
		}

		protected override async Task<SyncStepAttemptResult> _runAsync(SyncProcessCancellation cancellation, SyncStepAttemptDiagnostics diag_step_attempt)
		{
			if (!this._server.UploadFiles)
			{
				diag_step_attempt.Info("Skip: server is not configured for file uploads");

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
			// Any state other than Ok skips the upload; the log upload step, by contrast, also
			// proceeds on NotSecure or NotAuthenticated.
			if (!connectivity.Ok)
			{
				return new SyncStepAttemptResult(SyncStepAttemptResultStatus.Skipped);
			}

			var result_status = await new SyncService_UploadFile(this._window_context, this._server, cancellation, this._l, SyncUploadQueueFileTable.File).ExecuteAsync(diag_step_attempt);
			return new SyncStepAttemptResult(result_status);
		}
	}
}
