using System;
using System.Collections.Immutable;
using System.Diagnostics;
using System.Linq;
using System.Threading;

namespace ALVITIA.Forms
{
	/// <summary>
	/// One looping thread per wrapper id drains the queue whenever no token inhibits.
	/// </summary>
	public static class RenderInhibitorThread
	{
		private static ImmutableDictionary<WrapperIdentifier, bool> _is_running = ImmutableDictionary<WrapperIdentifier, bool>.Empty;
		private static object _is_running_lock = new object();
		private static readonly long _target_fps_default = 60;

    

		public static void EnsureStarted(Wrapper wrapper)
		{
			if(!_is_running.ContainsKey(wrapper.Id))
			{
				lock(_is_running_lock)
				{
					// Checked again under the lock so two callers cannot start two threads for the
					// same wrapper.
					if(!_is_running.ContainsKey(wrapper.Id))
					{
						var thread = new Thread(() => _run(wrapper))
						{
							Name = $"RenderInhibitor_wr{wrapper.Id}"
						};
            
						thread.Start();
            
						_is_running = _is_running.SetItem(wrapper.Id, true);
					}
				}
			}
		}
    

    

		private static void _run(Wrapper wrapper)
		{
			long time_last_step = 0;

			var target_fps = (long) wrapper.Settings().Get(FormsSettings.TargetFpsWhenRendering);
			if(target_fps == 0)
				target_fps = _target_fps_default;

			// Budget per UI thread batch, e.g. 60 fps gives 1000/60 = 16, minus 4 = 12 ms.
			var thread_sleep_fraction = (int) (1000 / (double) target_fps) - 4;

			while(wrapper.IsAlive)
			{
				var was_inhibited_last_run = RenderInhibitor.HasActions();

				var elapsed_since_last_step = RenderInhibitor.ElapsedMilliseconds - time_last_step;

				// The longer since rendering was last inhibited, the longer the sleep; pending
				// actions keep the sleeps short.
				if(elapsed_since_last_step >= 2000)
					Thread.Sleep(was_inhibited_last_run ? 10 : 200);
				else if(elapsed_since_last_step >= 500)
					Thread.Sleep(was_inhibited_last_run ? 5 : 40);
				else
					Thread.Sleep(was_inhibited_last_run ? 2 : 20);

				// Exceptions are logged so one failing step does not end the loop for this
				// wrapper.
				try
				{
					_step(wrapper, thread_sleep_fraction, out var was_inhibited);

					// Time is only refreshed while inhibited, which keeps polling fast after
					// recent inhibition.
					if(was_inhibited)
						time_last_step = RenderInhibitor.ElapsedMilliseconds;
				}
				catch(Exception ex)
				{
					Log.Fatal(ex);
				}
			}
		}

		private static Stopwatch sw_step_mainthread = null;
    
		private static void _step(Wrapper wrapper, int max_mainthread_duration, out bool out_was_inhibited)
		{
			var is_inhibited = RenderInhibitor.IsInhibited();

			if(!is_inhibited)
			{
				// A snapshot; actions queued meanwhile under other ids wait for the next step, one
				// queued again under a snapshot id runs in its place, and the id check below skips
				// removed ones.
				var actions = RenderInhibitor.GetActions();
				if(actions.Length > 0)
				{
					var still_waiting_for_mainthread = true;
          
					MainThread.Of(wrapper).InvokeOnMainThreadAsync(() =>
					{
						if(sw_step_mainthread == null)
							sw_step_mainthread = new Stopwatch();

						sw_step_mainthread.Restart();

						Log.RemoveLater($"Execute in main thread: {actions.Length} actions. sw: {sw_step_mainthread.Elapsed.Milliseconds}");

						int action_counter = 0;

						// Lower Priority runs first, and among equals the oldest queued.
						foreach(var action in actions.OrderBy(a => a.Priority).ThenBy(a => a.TimeQueued))
						{
							if(RenderInhibitor.IsInhibited())
							{
								Log.RemoveLater($"Suddenly became inhibited. sw: {sw_step_mainthread.Elapsed.Milliseconds}");
								break;
							}

							// When the queue is getting very long, we want to prevent the main thread getting stuck by always taking long on it.
							// By giving main thread a way to defer the execution of the actions to the next iteration, we smooth out the workload.
							// Of course, this does not break anything either or otherwise the main thread would still get stuck.

							if(sw_step_mainthread.ElapsedMilliseconds >= max_mainthread_duration)
							{
								Log.RemoveLater($"Took too long on main thread, postpone the other {actions.Length - action_counter} actions. sw: {sw_step_mainthread.Elapsed.Milliseconds}");
								break;
							}

							// Set after the 2000 ms wait times out; the loop has moved on, so this
							// batch stops.
							if(!still_waiting_for_mainthread)
							{
								Log.Warning($"Loop thread is not waiting for main thread any more. Could not execute {actions.Length - action_counter} actions. sw: {sw_step_mainthread.Elapsed.Milliseconds}");
								break;
							}

							if(RenderInhibitor.IsActionStillValid(action.Id))
							{
								Log.RemoveLater($"Execute action {action_counter}. sw: {sw_step_mainthread.Elapsed.Milliseconds}");
                
								RenderInhibitor.IsRunningRightNow = true;
                
								// !
								// We dont know when or if this action is going to call a function that renders.
								// In such case it may trigger another RenderInhibition via RenderDeterminator.
								// If then ExecuteOrQueue is called, it will re-add the action to the queue.
								// So we need to remove before calling execute.
								// !
                
								try
								{
									var queued_action = RenderInhibitor.RemoveAction(action.Id, true);
                
									queued_action.Execute(out var was_still_valid);
                
									if(!was_still_valid)
										Log.RemoveLater($"Was not valid any more: action {action_counter}. sw: {sw_step_mainthread.Elapsed.Milliseconds}");
								}
								catch(Exception ex)
								{
									Log.Fatal(ex); // exception within action, dont crash the mainthread
								}
                
								RenderInhibitor.IsRunningRightNow = false;
                
								Log.RemoveLater($"Executed action {action_counter}. sw: {sw_step_mainthread.Elapsed.Milliseconds}");
							}
							else
							{
								Log.RemoveLater($"Didnt execute action {action_counter} because not valid any more. sw: {sw_step_mainthread.Elapsed.Milliseconds}");
							}

							if(!still_waiting_for_mainthread)
							{
								Log.Fatal($"Executing the current action {action_counter} took longer than the periof of time that the loop thread waits for the main thread. Didnt get to execute {actions.Length - action_counter} actions. sw: {sw_step_mainthread.Elapsed.Milliseconds}");
								break;
							}

							// Removes again in case the action re-queued itself with the same id
							// while running.
							RenderInhibitor.RemoveAction(action.Id, false);

							action_counter++;
						}

						Log.RemoveLater($"Done execute in main thread: {action_counter} of {actions.Length} actions. (count of queued actions = {RenderInhibitor.CountActions()}) sw: {sw_step_mainthread.Elapsed.Milliseconds}");
					}).Wait(TimeSpan.FromMilliseconds(2000)); // This waits until all actions are handled or until 2 seconds are over.
          
					// Also reached after a timeout while the batch may still be running on the UI
					// thread.
					still_waiting_for_mainthread = false;
				}
        
			}

			out_was_inhibited = is_inhibited;
		}
	}
}
