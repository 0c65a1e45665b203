/*
 * A sync step that applies HotfixAccountServer through the wrapper, finishes its child logger and
 * reports success. It checks neither connectivity nor authentication. The result is Success
 * whenever Run returns normally; an exception from Run propagates out of _runAsync.
 */
using System.Collections.Immutable;
using System.Threading.Tasks;

namespace ALVITIA.Framework
{
	/// <summary>
	/// Step before the sync, that applies the account server hotfix.
	/// </summary>
	public sealed class SyncStep_PreSync : SyncStep
	{
		private readonly SyncLogger _l1;

		public SyncStep_PreSync(SyncLoggerCollection logger, ALVITIA.Standard.Server server) : base(logger, server)
		{
			this._l1 = logger.CreateChild(1);
		}

		public override ImmutableArray<(string, SyncLoggerCollection)> GetLoggers()
		{
			return ImmutableArray.ToImmutableArray(new[]
			{
				(this._wrapper.GetLanguage() == "DE" ? "Pre Sync" : "Pre Sync", this._logger),
			});
		}

		protected override async Task<SyncStepAttemptResult> _runAsync(SyncProcessCancellation cancellation, SyncStepAttemptDiagnostics diag_step_attempt)
		{
			var result_status = SyncStepAttemptResultStatus.Success;
			
			HotfixAccountServer.Run(this._wrapper);
			
			this._l1.Finish();

			return new SyncStepAttemptResult(result_status);
		}
	}
}
