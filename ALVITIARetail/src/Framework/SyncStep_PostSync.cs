/*
 * Runs every expression hook registered for the "post_sync" event after sync, one after another.
 * Each hook gets its own diagnostics child with timing and a context holding server_id, tenant_id
 * and event_name for this step's server.
 */
using System.Collections.Immutable;
using System.Threading.Tasks;

using ALVITIA.Expressions;
using ALVITIA.Standard;
using Log = ALVITIA.Logging.Log;

namespace ALVITIA.Framework
{
	public sealed class SyncStep_PostSync : SyncStep
	{
		public SyncStep_PostSync (SyncLoggerCollection logger, Server server) : base (logger, server)
		{
			_l1 = logger.CreateChild (factor: 1);
		}

		readonly SyncLogger _l1;

		public override ImmutableArray<(string, SyncLoggerCollection)> GetLoggers ()
			=> new[] { (msg: _wrapper.GetLanguage () == "DE" ? "Post Sync" : "Post Sync", lc: _logger) }.ToImmutableArray ();

		protected override async Task<SyncStepAttemptResult> _runAsync (SyncProcessCancellation cancellation, SyncStepAttemptDiagnostics diag_step_attempt)
		{
			var ret = SyncStepAttemptResultStatus.Success;

			// Any exception, from the lookup or from a hook, is logged as fatal and ends the loop,
			// so later hooks are skipped, yet the step still reports Success.
			try
			{
				var event_name = "post_sync";

				foreach (var hook in _wrapper.Get<ExpressionHookService> ().GetHooks (((Identifier)"event_name", v => v == event_name)))
				{
					diag_step_attempt.AddChild (out SyncTaskDiagnostics task);
					task.Title = $"Execute {event_name} hook '{hook}'";

					// Disposed at the end of each iteration, so the timing covers one hook.
					using var _ = task.TrackNetTime ();
					var hook_params = new ExpressionHookParameters
					{
						ServerId = default,
						ContextFunc = c =>
						{
							c.SetVariable ((Identifier)"server_id", _server.ServerId);
							c.SetVariable ((Identifier)"tenant_id", _server.TenantId);
							c.SetVariable ((Identifier)"event_name", event_name);
						},
						Caller = () => new ExpressionSource { WindowContext = _window_context, HookEventName = (Identifier)event_name }
					};

					await hook.ExecuteAsync (_wrapper, hook_params);
				}
			}
			catch (System.Exception ex)
			{
				Log.Fatal (ex);
			}

			_l1.Finish ();
			return new SyncStepAttemptResult (ret);
		}
	}
}
