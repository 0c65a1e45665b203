/*
 * A sync step that asks the queue shop asset handler for this step's server to process its pending
 * thumbnails, then reports success. The child logger, cancellation and diagnostics are passed
 * straight through, so progress and stop requests are up to ProcessPendingThumbnails.
 */
using System.Collections.Immutable;
using System.Threading.Tasks;
using LogHandler = ALVITIA.Logging.Log.LogHandler;

namespace ALVITIA.Framework
{
	/// <summary>
	/// Generate thumbnails for pending shop assets.
	/// </summary>
	public sealed class SyncStep_ThumbnailShopAsset : SyncStep
	{
		private readonly SyncLogger _l;

		public SyncStep_ThumbnailShopAsset(SyncLoggerCollection logger, ALVITIA.Standard.Server server) : base(logger, server)
		{
			this._l = logger.CreateChild(1);
		}

		public override ImmutableArray<(string, SyncLoggerCollection)> GetLoggers()
		{
			return ImmutableArray.ToImmutableArray(new[]
			{
				(this._wrapper.GetLanguage() == "DE" ? "Assets verarbeiten" : "Process assets", this._logger),
			});
		}

		protected override async Task<SyncStepAttemptResult> _runAsync(SyncProcessCancellation cancellation, SyncStepAttemptDiagnostics diag_step_attempt)
		{
			// The using block limits the disabled background logging to the processing call, and
			// the handle is disposed even if processing throws.
			using (LogHandler.DisableBackgroundLogging())
			{
				var sh = QueueShopAssetHandler.Get(this._window_context, this._server.ServerId);
				sh.ProcessPendingThumbnails(this._l, cancellation, diag_step_attempt);
			}

			return new SyncStepAttemptResult(SyncStepAttemptResultStatus.Success);
		}
	}
}
