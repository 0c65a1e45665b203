using System;
using System.Linq;
using System.Threading.Tasks;
using ALVITIA;
using ALVITIA.Diagnostics;
using ALVITIA.Services;
using ALVITIA.Forms;
using ALVITIA.Framework;
using ALVITIA.Standard;
using ALVITIA.Tests;
using System.Diagnostics;
using Stopwatch = System.Diagnostics.Stopwatch;

/*
 * This service manages those states:
 * 
 * IDLE =				This is basically the state when the app starts and the sync settings are not ok or no sync is currently 
 *						happening.
 * QUEUED =				Triggered. Waits for more queue rows to accumulate before continuing.
 * RUNNING =			The Sync is running.
 * DONE =				When work is done, sync state flags are set (recently done or error).
 * 
 * When trigger is called, trigger count is increased and the worker thread is started if it is not running yet.
 */

namespace ALVITIA.Framework
{
	public sealed class OnlineModeService : BaseService
	{
		public OnlineModeState State { get; private set; }
		
		/// <summary>
		/// Triggers sync in a certain time after the last trigger was called again without a new trigger call that resets the sleep timer!
		/// </summary>
		public void Trigger(bool force = false)
		{
			// A forced trigger skips the per-user enabled check and also cuts the current sleep
			// short.
			if (!force)
			{
				// Is sync enabled?
				if (!(bool)_wrapper.Settings().GetOrEnsureExists(
					FrameworkSettings.SyncOnlineModeEnabled,
					() => (SettingsValue)false,
					new SettingsStorageParameters()
					{
						Priority = SettingsPriority.UseFirst,
						Storage = SettingsStorage.SharedDeviceSetting,
						Differentiated = new DifferentiatedParameters[] { DifferentiatedParameters.User }
					}))
				{
					State = OnlineModeState.DISABLED;
					Log.Information($"Online Mode is disabled for current user.");
					return;
				}
			}
			Log.Information($"Online Mode is enabled for current user. State is currently '{State}'.");

			// The counter is read without the lock; the worker only tests it for nonzero and
			// resets it to zero.
			_times_triggered++;
			if (force) { _abort_sleep = true; }
			_ensureThreadIsRunning();
		}

		public void EnsureRunning()
		{
			_ensureThreadIsRunning();
		}

		static readonly object _lock = new object();
		bool _thread_is_started = false;
		int _times_triggered = 0;
		bool _abort_sleep = false;

		/// <summary>
		/// Polls in slices of 20 to 500 ms so that _abort_sleep can end the wait early; e.g. 2000
		/// ms is checked every 500 ms. The extra 50 ms delay always runs, even after an abort.
		/// </summary>
		async Task _sleepAsync(int millis)
		{
			var sw = Stopwatch.StartNew();
			while (sw.ElapsedMilliseconds < millis && !_abort_sleep)
			{
				await Task.Delay(System.Math.Max(20, System.Math.Min(500, millis)));
			}
			await Task.Delay(50);
		}

		void _ensureThreadIsRunning()
		{
			// The lock keeps two threads from being started for one instance when Trigger and
			// EnsureRunning race.
			lock (_lock)
			{
				if (!_thread_is_started)
				{
					_thread_is_started = true;
					State = OnlineModeState.IDLE;
					Log.Information($"Online Mode: Start thread. State is now '{State}'.");
					new System.Threading.Thread(async () =>
					{
						// Checks for triggers every 2 s while the wrapper is alive; the thread
						// ends once it is not.
						while (_wrapper.IsAlive)
						{
							await _sleepAsync(2000);
							if (_times_triggered > 0)
							{
								try
								{
									await _checkTriggeredAsync();
								}
								catch (Exception e)
								{
									// this SHOLD NOT happen
									Log.Fatal(e);
								}
								// Cleared only after a run, so a forced trigger made during the
								// run still cuts the next 2 s sleep short.
								_abort_sleep = false;
							}
						}

						return;
					})
					{ Name = $"OnlineModeSync_wr{_wrapper.Id}" }.Start();

					new System.Threading.Thread(async () =>
					{
						IWindowContext window_context = new NullWindowContext(_wrapper);
						while (_wrapper.IsAlive)
						{
							QueueState state = default(QueueState);
							try
							{
								// If ReportState throws, state keeps its default, so this pass
								// counts as having nothing queued.
								state = _wrapper.Get<QueueStateService>().ReportState(window_context, null);
							}
							catch(Exception e)
							{
								Log.Warning(e);
							}
							// Queued rows alone trigger a sync; queued files count only when shop
							// assets are queued as well.
							if (state.CountQueuedRows != 0 || (state.CountQueuedFiles != 0 && state.CountQueuedShopAssets != 0))
							{
								Trigger();
							}
							// The queue is polled once a minute, so queued work syncs even with no
							// explicit trigger.
							await Task.Delay(60_000);
						}

						return;
					})
					{ Name = $"OnlineModeWatcher_wr{_wrapper.Id}" }.Start();
				}
			}
		}

		async Task _checkTriggeredAsync()
		{
			if (_wrapper.Get<ServerService>().GetAll().Length == 0)
			{
				Log.Information($"Online Mode: No server cluster is configured. Abort. State is currently '{State}'.");
				return;
			}

			State = OnlineModeState.QUEUED;
			Log.Information($"Online Mode: Start waiting for more queue rows to accumulate. State is now '{State}'.");

			bool did_get_to_syncing = false;
			bool error_occurred = false;
			try
			{
				// wait a few seconds ensuring all sync-rows are queued
				while(_times_triggered != 0)
				{
					_times_triggered = 0;
					Log.Information($"Online Mode: Wait a few seconds for more queue rows to accumulate. State is now '{State}'.");
					await _sleepAsync(10000);
				}

				// wait for possible internet connection
				while (true)
				{
					// IMPORTANT: Only run when NO user interacts with the app (e.g. is in sync settings), because
					// when user saved the settings it does collide with db connection!
					if (_isSyncPageOpen())
					{
						State = OnlineModeState.IDLE;
						Log.Information($"Online Mode: User is interfering. The Sync Page is open right now. Skip online mode for now. State is now '{State}'.");
						return;
					}

					// Check if blocking page state
					if (_isBlockingPageOpen())
					{
						State = OnlineModeState.IDLE;
						Log.Information($"Online Mode: Temporarily disabled because of blocking page. State is now '{State}'.");
						return;
					}

					// Check if this device is currently doing tests
					if (!string.IsNullOrEmpty((string)_wrapper.Settings().Get(TestsSettings.SelfTestsState)))
					{
						State = OnlineModeState.IDLE;
						Log.Information($"Online Mode: Tests are running. Skip online mode for now. State is now '{State}'.");
						return;
					}

					if (!_wrapper.Get<PingService>().IsOnlineProbably(null))
					{
						State = OnlineModeState.WAIT_INTERNET;
						Log.Information($"Online Mode: Waiting for internet connection. State is now '{State}'.");
						await _sleepAsync(30000);
					}
					else
					{
						// The ping cache is cleared so the connectivity check below probes again
						// instead of reusing an older result.
						_wrapper.Get<PingService>().Clear();
						Connectivity connectivity = await _wrapper.Get<PingService>().CheckConnectivityAsync(null);
						if (connectivity.Ok)
						{
							break;
						}
						else
						{
							State = OnlineModeState.WAIT_API_CONNECTIVITY;
							Log.Information($"Online Mode: Waiting for a successful connection to PING api. State is now '{State}'. Network state is currently '{connectivity}'.");
							await _sleepAsync(30000);
						}
					}
				}

				State = OnlineModeState.SOON_RUNNING;
				Log.Information($"Online Mode: Finished waiting for more queue rows to accumulate, and there should be a internet connection now. State is now '{State}'.");
				_wrapper.Get<SyncStateService>().SetState("", SyncStateFlags.Starting);
				// The 2 s pause after showing Starting is followed by the sync page and test
				// checks again, since the user may have acted since the first check.
				await Task.Delay(2000);

				// IMPORTANT: Only run when NO user interacts with the app (e.g. is in sync settings), because
				// when user saved the settings it does collide with db connection!
				if (_isSyncPageOpen())
				{
					State = OnlineModeState.IDLE;
					Log.Information($"Online Mode: User is interfering. The Sync Page is open right now. Skip online mode for now. State is now '{State}'.");
					return;
				}

				// Check if this device is currently doing tests
				if (!string.IsNullOrEmpty((string)_wrapper.Settings().Get(TestsSettings.SelfTestsState)))
				{
					State = OnlineModeState.IDLE;
					Log.Information($"Online Mode: Tests are running. Skip online mode for now. State is now '{State}'.");
					return;
				}

				State = OnlineModeState.RUNNING;
				Log.Information($"Online Mode: Start. State is now '{State}'.");
				// From here on, the finally block shows RecentlyDone or Error; earlier exits only
				// reset the state.
				did_get_to_syncing = true;

				// run
				var v = new NullWindowContext(_wrapper);
				var sync = _wrapper.Get<SyncService>();
				var target = new SyncLoggerTarget((progress) =>
				{
					double per = progress.GetProgress();
					progress.GetMessage();
					_wrapper.Get<SyncStateService>().SetState($"{per * 100:0} %", SyncStateFlags.Running);
				});
				var logger = new SyncLoggerCollection(v, target);
				var process = sync.GetOnlineModeSyncProcess(logger);
				process.SetHandleFailure((m) =>
				{
					Log.Warning("Online Mode: failure: " + m);
					// A reported failure does not throw, so this flag is the only way it reaches
					// the Error state.
					error_occurred = true;
				});
				await process.RunAsync(false);
			}
			catch (Exception ex)
			{
				Log.Warning($"Online Mode: Exception: {ex}");
				State = OnlineModeState.DONE;
				Log.Information($"Online Mode: Stop. Stopped because of exception. State is now '{State}'.");
				error_occurred = true;
			}
			finally
			{
				// Thread.Sleep blocks the worker, so the Done or Error flag stays visible for 1 or
				// 3 s before it is cleared.
				if (did_get_to_syncing && !error_occurred)
				{
					State = OnlineModeState.DONE;
					_wrapper.Get<SyncStateService>().SetState("", SyncStateFlags.RecentlyDone);
					System.Threading.Thread.Sleep(1000);
				}

				if (error_occurred)
				{
					State = OnlineModeState.DONE;
					_wrapper.Get<SyncStateService>().SetState("", SyncStateFlags.Error);
					System.Threading.Thread.Sleep(3000);
				}

				// Always resets the sync flags and returns to IDLE, whatever path was taken.
				_wrapper.Get<SyncStateService>().SetState("", 0);
				State = OnlineModeState.IDLE;
				Log.Information($"Online Mode: Stop. State is now '{State}'.");
			}
		}

		bool _isSyncPageOpen()
		{
			var root_page = RootPageControl.FirstInstance;
			if (root_page != null)
			{
				var page = root_page.GetCurrentPage();
				if (page != null)
				{
					if (page is SyncPage) return true;
				}
			}
			return false;
		}

		bool _isBlockingPageOpen()
		{
			var root_page = RootPageControl.FirstInstance;
			if (root_page != null)
			{
				var page = root_page.GetCurrentPage();
				if (page != null)
				{
					// The current page decides first; if it is not a blocking page, the newest
					// such page in the history decides.
					if (page is IOnlineModeBlockingPage OnlineModePage) return OnlineModePage.IsBlockingOnlineMode();
					foreach (var p in Enumerable.Reverse<BasePageControl>(root_page.GetHistory()))
					{
						if (p is IOnlineModeBlockingPage OnlineModePage2) return OnlineModePage2.IsBlockingOnlineMode();
					}
				}
			}
			return false;
		}
	}
}
