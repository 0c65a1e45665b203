/*
 * A sync step that uploads pending shop assets for one server. It reuses SyncService_UploadFile
 * with the ShopAsset queue table. The constructor weights the logger by that table's pending work,
 * or zeroes it when the server does not upload files. _runAsync checks, in order, the upload
 * setting, authentication, an earlier connectivity error and current connectivity before
 * uploading.
 */
using System.Collections.Immutable;
using System.Threading.Tasks;

namespace ALVITIA.Framework
{
	/// <summary>
	/// Upload pending shop assets.
	/// </summary>
	public sealed class SyncStep_UploadShopAsset : SyncStep
	{
		private readonly SyncLogger _l;

		public SyncStep_UploadShopAsset(SyncLoggerCollection logger, ALVITIA.Standard.Server server) : base(logger, server)
		{
			this._l = logger.CreateChild(1);

			// Shop assets share the UploadFiles switch with the file upload step, so turning it
			// off disables both.
			if (!this._server.UploadFiles)
			{
				logger.Factor = 0;

				return;
			}

			// Factor is multiplied rather than set, and the work is counted on the ShopAsset table
			// only, not on File.
			logger.Factor *= SyncService_UploadFile.GetAmountOfWork(this._window_context, this._server, SyncUploadQueueFileTable.ShopAsset);
		}

		public override ImmutableArray<(string, SyncLoggerCollection)> GetLoggers()
		{
			return ImmutableArray.ToImmutableArray(new[]
			{
				(this._wrapper.GetLanguage() == "DE" ? "Assets hochladen" : "Upload assets", this._logger),
			});
		}

		protected override async Task<SyncStepAttemptResult> _runAsync(SyncProcessCancellation cancellation, SyncStepAttemptDiagnostics diag_step_attempt)
		{
			if (!this._server.UploadFiles)
			{
				diag_step_attempt.Info("Skip: server is not configured for shop asset uploads");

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
			// Any connectivity state other than Ok skips the upload without an error status.
			if (!connectivity.Ok)
			{
				return new SyncStepAttemptResult(SyncStepAttemptResultStatus.Skipped);
			}

			var result_status = await new SyncService_UploadFile(this._window_context, this._server, cancellation, this._l, SyncUploadQueueFileTable.ShopAsset).ExecuteAsync(diag_step_attempt);
			return new SyncStepAttemptResult(result_status);
		}
	}
}
