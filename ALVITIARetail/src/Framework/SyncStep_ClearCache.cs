/*
 * Cleanup step that resets and rebuilds in-memory state. It runs a fixed list of named actions in
 * array order, reporting progress and creating one diagnostics node per action. Failures are
 * logged per action and don't stop the remaining actions, so the step returns Success and RunAsync
 * doesn't retry it. Most of the service refreshes run only while the platform reports the app in
 * the foreground.
 */
using System;

using System.Collections.Immutable;
using System.Threading.Tasks;

using Xamarin.Forms;

using Newtonsoft.Json;

using ALVITIA;
using ALVITIA.Forms;
using ALVITIA.Crypto;
using ALVITIA.Expressions;
using ALVITIA.Standard;

using static ALVITIA.TranslationExtensions;

namespace ALVITIA.Framework
{
	public sealed class SyncStep_ClearCache : SyncStep
	{
		readonly SyncLogger _l1;
		readonly SyncLogger _l2;

		public SyncStep_ClearCache(SyncLoggerCollection logger)
		: base(logger)
        {
			_l1 = logger.CreateChild(1);
			_l2 = logger.CreateChild(1);
		}

		/// <summary>
		/// The step has a single progress section, labelled in German when the language is DE and
		/// in English otherwise.
		/// </summary>
		public override ImmutableArray<(string, SyncLoggerCollection)> GetLoggers()
		{
			return new (string, SyncLoggerCollection)[]
			{
				(_wrapper.GetLanguage() == "DE" ? "Aufräumen" : "Cleanup", _logger),
			}.ToImmutableArray();
		}

		// see also diag.TrackNetTime();
		protected override async Task<SyncStepAttemptResult> _runAsync(SyncProcessCancellation cancellation, SyncStepAttemptDiagnostics diag_step_attempt)
		{
			// Actions run in this order, so the reference reset comes before the reference
			// refresh.
			var tasks = new (string name, Action action)[]
			{ 
				("Clear native caches", () => 
                    { _wrapper.Get<INativeCacheService>().ClearCaches(); }),
				("Clear caches", () => { Reference.Reset(_wrapper); }),
				("Refresh caches", () =>
				{
					// The refresh is timed with the benchmark helper, and its log is sent right
					// after the timer stops.
					DK_Benchmark.Start("Reference.Refresh");
					Reference.Refresh(_wrapper, ReferenceFlags.ThreadFriendlyMode);
					DK_Benchmark.Stop("Reference.Refresh");
					DK_Benchmark.SendLog("Reference.Refresh");
				}),
				("Refresh lists", () => { if(Platform.IsForeground) ListService.RefreshLists(); }),
				("Refresh permissions", () => { if(Platform.IsForeground) _wrapper.Get<IControlPermissionsService>().Refresh(); }),
				("Write config values", () => { if(Platform.IsForeground) _wrapper.Get<AppConfigService>().WriteData(); }),
				("Refresh time state", () => { if(Platform.IsForeground) _wrapper.Get<TimeStateService>().UpdateState(); }),
				("Refresh notification state", () => { if(Platform.IsForeground) _wrapper.Get<AppNotificationService>().UpdateStateThreaded(); }),
				("Clear indexed files", () => { _wrapper.Get<IndexedFileHelper>().ClearCache(); }),
				("Refresh rules", () => { _wrapper.Get<ExpressionHookService>().EnsureInitialized(); }),
				("Refresh user role hierarchy", () => { _wrapper.Get<UserRoleHierarchyService>().UpdateHierarchy(); }),
				("Refresh menu", () =>
					{
						try
						{
							// The menu update is posted to the main thread and runs after this
							// action returns; errors thrown there are logged as fatal, and a
							// failure to post is swallowed, so neither reaches this action's
							// diagnostics.
							Device.BeginInvokeOnMainThread(() => 
								{ 
									if(Platform.IsForeground)
									{
										try
										{
											_window_context.ForceUpdateMenuAsync();
										}
										catch(Exception e)
										{
											Log.Fatal("{0}", e);
										}
									}
								});
						}
						catch(Exception)
						{
						}
					}),
			};

			for(int n = 0; n < tasks.Length; n++)
			{
				var action = tasks[n].action;
				var name = tasks[n].name;

				// Progress is pushed before each action runs, so with the 12 actions it reports
				// 0/12 up to 11/12.
				_l1.PushProgress(n, tasks.Length);
				_l1.PushMessage(name);

				SyncTaskDiagnostics diag;
				diag_step_attempt.AddChild(out diag);

				try
				{
					diag.Title = "'" + name + "'";
					using(diag.TrackNetTime())
					{
						action();
					}
				}
				catch(Exception e)
				{
					// The error is logged and then swallowed so the next action still runs.
					diag.Error(string.Format("{0}", e));
				}
			}

			return new SyncStepAttemptResult(SyncStepAttemptResultStatus.Success);
        }
    }
}
