/*
 * Refreshes the app's current notifications as a sync step by awaiting
 * AppNotificationService.UpdateCurrentNotificationsAsync, and reports Success whenever that call
 * completes without throwing.
 */
using System;
using System.Collections.Immutable;
using System.Threading.Tasks;

using ALVITIA;
using ALVITIA.Network.Http;
using ALVITIA.Standard;

using Log = ALVITIA.Logging.Log;

namespace ALVITIA.Framework
{
	public sealed class SyncStep_Notification : SyncStep
	{
		public SyncStep_Notification (SyncLoggerCollection logger, Server server) : base (logger, server)
		{
			_l1 = logger.CreateChild (factor: 1);
		}

		readonly SyncLogger _l1;

		/// <summary>
		/// The label is German when the app language is "DE" and English otherwise.
		/// </summary>
		public override ImmutableArray<(string, SyncLoggerCollection)> GetLoggers ()
			=> new[] { (msg: _wrapper.GetLanguage () == "DE" ? "Benachrichtigungen" : "Notifications", lc: _logger) }.ToImmutableArray ();

		protected override async Task<SyncStepAttemptResult> _runAsync (SyncProcessCancellation cancellation, SyncStepAttemptDiagnostics diag_step_attempt)
		{
			await _wrapper.Get<AppNotificationService> ().UpdateCurrentNotificationsAsync ();
			return new SyncStepAttemptResult (SyncStepAttemptResultStatus.Success);
		}
	}
}
