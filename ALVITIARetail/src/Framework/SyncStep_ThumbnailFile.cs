/*
 * A sync step that asks the queue file handler for this step's server to process its pending
 * thumbnails, then reports success. The child logger, cancellation and diagnostics are passed
 * straight through, so progress and stop requests are up to ProcessPendingThumbnails.
 */
using System.Collections.Immutable;
using System.Threading.Tasks;
using LogHandler = ALVITIA.Logging.Log.LogHandler;

namespace ALVITIA.Framework
{
	/// <summary>
	/// Process pending thumbnails.
	/// </summary>
	public sealed class SyncStep_ThumbnailFile : SyncStep
	{
		private readonly SyncLogger _l;

		public SyncStep_ThumbnailFile(SyncLoggerCollection logger, ALVITIA.Standard.Server server) : base(logger, server)
		{
			this._l = logger.CreateChild(1);
		}

		public override ImmutableArray<(string, SyncLoggerCollection)> GetLoggers()
		{
			return ImmutableArray.ToImmutableArray(new[]
			{
				(this._wrapper.GetLanguage() == "DE" ? "Dateien verarbeiten" : "Process files", this._logger),
			});
		}

		protected override async Task<SyncStepAttemptResult> _runAsync(SyncProcessCancellation cancellation, SyncStepAttemptDiagnostics diag_step_attempt)
		{
			// The using block limits the disabled background logging to the processing call, and
			// the handle is disposed even if processing throws.
			using (LogHandler.DisableBackgroundLogging())
			{
				var fh = QueueFileHandler.Get(this._window_context, this._server.ServerId);
                fh.ProcessPendingThumbnails(this._l, cancellation, diag_step_attempt);
			}

			return new SyncStepAttemptResult(SyncStepAttemptResultStatus.Success);
		}
	}
}
