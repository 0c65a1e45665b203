/*
 * Keeps a stack of device activity states, each identified by a token, and reports changes through
 * StateChanged. Add and Remove calls replace the immutable stack, mark a change as queued and make
 * sure the background loop is running. That loop drops entries whose timeout has passed, raises
 * StateChanged when a change is queued, and polls more slowly while nothing happens. It stops once
 * every entry's keep-alive time has passed, sending one last change, and the next Add or Remove
 * starts it again.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using ALVITIA.Forms;
using ALVITIA.Forms.Properties;
using ALVITIA.MoreLinq;
using ALVITIA.Standard;
using ALVITIA.Standard.Services;
using Xamarin.Forms;

namespace ALVITIA.Framework
{
    public class DeviceActivityStateChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Snapshot of the stack at the moment the event was raised; later changes build a new
        /// array.
        /// </summary>
        public readonly ImmutableArray<DeviceActivityStateEntry> Stack;

        public DeviceActivityStateChangedEventArgs(ImmutableArray<DeviceActivityStateEntry> stack)
        {
            Stack = stack;
        }
    }

    public sealed class DeviceActivityStateService : BaseService, IDeviceActivityStateService
    {
        /// <summary>
        /// Static counters shared by all instances, so service ids and activity tokens both start
        /// at 1 and only increase.
        /// </summary>
        static long _Last_SERVICE_ID = 0;
        static ulong _last_token = 0;
        /// <summary>
        /// The loop flag is static too, so at most one loop runs across all instances at a time.
        /// </summary>
        static object _timeout_task_lock = new object();
        static bool _timeout_task_is_running = false;
        

        /// <summary>
        /// Each new instance takes the next number: the first gets 1, the second 2.
        /// </summary>
        public long SERVICE_ID = ++_Last_SERVICE_ID;

        public EventHandler<DeviceActivityStateChangedEventArgs> StateChanged;

        /// <summary>
        /// Replaced rather than changed in place; each change builds a new ImmutableArray.
        /// </summary>
        ImmutableArray<DeviceActivityStateEntry> _stack = ImmutableArray<DeviceActivityStateEntry>.Empty;

        /// <summary>
        /// Counts changes since the last event; any nonzero value gives one StateChanged on the
        /// next tick, so several changes between ticks merge into one event.
        /// </summary>
        public int StateChangedIsQueued;


        public DeviceActivityStateService()
        {

        }

        string _getCaller(string member_name, string file_path)
        {
            try {
                int? slash_position;
                // LastIndexOf returns -1 when the character is missing, so the check below then
                // falls through to the backslash search.
                if (file_path?.LastIndexOf('/') is int slash_position_) {
                    slash_position = slash_position_;
                } else {
                    slash_position = null;
                }
                if (slash_position is int start_part_index && (start_part_index >= 0)) {
                    // The substring keeps the slash itself: a path ending in /Views/Main.cs with
                    // member Load yields /Main.cs:Load.
                    file_path = file_path.Substring(start_part_index);
                } else {
                    if (file_path?.LastIndexOf('\\') is int slash_position__) {
                        slash_position = slash_position__;
                    } else {
                        slash_position = null;
                    }
                    if (slash_position is int start_part_index_ && (start_part_index_ >= 0)) {
                        file_path = file_path.Substring(start_part_index_);
                    }
                }
                // A null path gives just ':' followed by the member name.
                return file_path + ":" + member_name;
            } catch (Exception e) {
                Log.Native(e.ToString());
                return string.Empty;
            }
        }

        public DeviceActivityStateToken AddActivityState(DeviceActivityState value, [CallerMemberName] string member_name = null, [CallerFilePath] string file_path = null)
        {
            var caller = _getCaller(member_name, file_path);
            // Tokens come from the shared counter, so they are unique across instances.
            var token = (DeviceActivityStateToken)(long)++_last_token;
            // Without a timeout the entry stays until it is removed, and it keeps the loop alive
            // for at least 600 seconds.
            _stack = _stack.Add(new DeviceActivityStateEntry {
                Token = token,
                State = value,
                Caller = caller,
                KeepRunningAtLeastUntil = UnixTimestamp.Now + TimeSpan.FromSeconds(600),
            });
            StateChangedIsQueued++;
            _ensureTimeoutTaskIsRunning();
            return token;
        }


        public DeviceActivityStateToken AddActivityState(DeviceActivityState value, string message, long timeout_ms, [CallerMemberName] string member_name = null, [CallerFilePath] string file_path = null)
        {
            var caller = _getCaller(member_name, file_path);
            var token = (DeviceActivityStateToken)(long)++_last_token;
            // With timeout_ms 3000 the loop drops the entry after about 3 s and keeps running
            // until about 8 s.
            _stack = _stack.Add(new DeviceActivityStateEntry {
                Token = token,
                State = value,
                Caller = caller,
                Message = message,
                TimeoutTimestamp = UnixTimestamp.Now + TimeSpan.FromMilliseconds(timeout_ms),
                KeepRunningAtLeastUntil = UnixTimestamp.Now + TimeSpan.FromMilliseconds(timeout_ms) + TimeSpan.FromSeconds(5),
            });
            StateChangedIsQueued++;
            _ensureTimeoutTaskIsRunning();
            return token;
        }

        public void RemoveActivityState(DeviceActivityStateToken token, [CallerMemberName] string member_name = null, [CallerFilePath] string file_path = null)
        {
            _getCaller(member_name, file_path);
            // Removes every entry with this token; an unknown token changes nothing but still
            // queues an event.
            _stack = _stack.RemoveAll(e => e.Token == token);
            StateChangedIsQueued++;
            _ensureTimeoutTaskIsRunning();
        }

        public void SendStatusChanged()
        {
            // Handlers run on the caller's thread, which for the loop is a thread-pool task.
            StateChanged?.Invoke(this, new DeviceActivityStateChangedEventArgs(_stack));
        }

        void _ensureTimeoutTaskIsRunning()
        {
            var should_run_task = false;
            // Only the caller that flips the flag starts a loop; the others return at once.
            lock (_timeout_task_lock) {
                if (!_timeout_task_is_running) {
                    should_run_task = true;
                    _timeout_task_is_running = true;
                }
            }
            if (should_run_task) {
                Tasks.Forget(Task.Run(async () => {
                    int when_was_last_activity = 0;
                    while (true) {
                        var now = UnixTimestamp.Now;
                        // Once the last keep-alive time has passed (or no activity is left), a final
                        // change is sent and the loop stops; a later Add starts a new one.
                        var max_keep = _stack.Select(e => e.KeepRunningAtLeastUntil).DefaultIfEmpty().MaxBy(k => k);
                        if (now >= max_keep) {
                            SendStatusChanged();
                            break;
                        }
                        if (_stack.Any(e => (e.TimeoutTimestamp != null) && (e.TimeoutTimestamp <= now))) {
                            // Timed-out entries are removed here and counted as a change.
                            _stack = _stack.RemoveAll(e => ((e.TimeoutTimestamp != null) && (e.TimeoutTimestamp <= now)));
                            StateChangedIsQueued++;
                        }
                        when_was_last_activity++;
                        if (StateChangedIsQueued != 0) {
                            StateChangedIsQueued = 0;
                            SendStatusChanged();
                            when_was_last_activity = 0;
                        }
                        // The delay grows by 100 ms per idle tick: 200 ms right after an event,
                        // 300 ms one idle tick later, and at most 1500 ms after 13 idle ticks.
                        await Task.Delay(200 + (when_was_last_activity).Clamp(0, 13) * 100);
                    }
                    lock (_timeout_task_lock) {
                        // Cleared under the same lock, so the next Add or Remove can start a new
                        // loop.
                        _timeout_task_is_running = false;
                    }
                }));
            }
        }
    }
}
