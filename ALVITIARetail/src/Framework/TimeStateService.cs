/*
 * Works out the user's time state (WORK, BREAK or IDLE) on a background task and publishes it to
 * StateChanged handlers on the main thread. Each update first copies the current time user's flags
 * into settings, then chooses the state. In WORKTIME geotracking mode the state comes from the
 * predefined work window. Otherwise it comes from whether the latest RECORD or BREAK time record
 * is still open. ScheduleUpdateState limits updates to one per five minutes, while UpdateState
 * always starts one.
 */
using System;
using System.Threading.Tasks;
using ALVITIA.Models;
using ALVITIA.Retail;

namespace ALVITIA.Framework
{
    public class TimeStateService : BaseService, IService
    {
        public EventHandler<TimeStateChangedEventArgs> StateChanged;

        TimeState _current_state;

        /// <summary>
        /// Null until ScheduleUpdateState first starts an update, and only that method sets it; it
        /// drives the five-minute limit.
        /// </summary>
        UnixTimestamp _timestamp_previous_update;

        public TimeState CurrentState
        {
            get { return _current_state; }
        }

        void _setState(TimeState value)
        {
            // The field is set before the handler call is queued, and the queued lambda reads the
            // field when it runs, so a later update can change what handlers receive.
            _current_state = value;
            MainThread.Of(_wrapper).QueueInvokeOnMainThread(() =>
            {
                StateChanged?.Invoke(this, new TimeStateChangedEventArgs(_current_state));
            });
        }

        public void ScheduleUpdateState()
        {
            // only update if update is invalid (previous update not yet done or update time too far away)
            if (_timestamp_previous_update.IsNull() || (UnixTimestamp.Now - _timestamp_previous_update).TotalSeconds > 5 * 60)
            {
                // This is stamped before the update starts. With an update at 10:00, a call at
                // 10:04 is skipped and a call at 10:06 runs, even if the first task is still busy.
                _timestamp_previous_update = UnixTimestamp.Now;
                UpdateState();
            }
        }

        public void UpdateState()
        {
            // Returns straight away, and the state is computed on a thread-pool task.
            Tasks.Forget(Task.Run(() => _updateStateInternal()));
        }

        void _updateStateInternal()
        {
            TimeUserModel model = Wrapper.Get<TimeUserService>().Current();
            // Without a current time user the user details are neither logged nor mirrored into settings.
            if (model != null)
            {
            Log.Debug($"Update TIME state: geotracking mode = {model.GeotrackingMode}, is time enabled = {model.IsTimeEnabled}, is time icon visible = {model.IsTimeIconVisible}, predefined work time = [{model.PredefinedWorkTimeStart}, {model.PredefinedWorkTimeStop}]");
            // update time record service information  
            _wrapper.Settings().Set(FrameworkSettings.TimeIsTimeEnabled, model.IsTimeEnabled);
            _wrapper.Settings().Set(FrameworkSettings.TimeIsRecordingEnabled, model.IsRecordingEnabled);
            _wrapper.Settings().Set(FrameworkSettings.TimeUserGeotrackingMode, ((int)model.GeotrackingMode).ToString());
            _wrapper.Settings().Set(FrameworkSettings.TimeIsIconVisible, model.IsTimeIconVisible);
            }
            _wrapper.LogTimeState();
            TimeRecordService service = Wrapper.Get<TimeRecordService>();
            TimeRecordModel current_record = service.LastTimeRecord(TimeRecordType.RECORD);
            TimeRecordModel current_break = service.LastTimeRecord(TimeRecordType.BREAK);
            TimeOfDay now = UnixTimestamp.Now.TimeOfDay;

            if (current_record != null) { Log.Debug($"Time record RECORD is {current_record} and it is {(current_record.IsFinished ? "finished" : "not finished")}."); }
            else { Log.Debug($"Time record RECORD is null."); }
            if (current_break != null) { Log.Debug($"Time record BREAK is {current_break} and it is {(current_break.IsFinished ? "finished" : "not finished")}."); }
            else { Log.Debug($"Time record BREAK is null."); }
            TimeState new_state;
            // A null model falls through to the record-based branch.
            if (model != null && model.GeotrackingMode == TimeUserGeotrackingMode.WORKTIME)
            {
                Log.Debug($"Geotracking mode is WORKTIME.");
                Log.Debug($"Predefined work time start: {model.PredefinedWorkTimeStart}");
                Log.Debug($"Predefined work time stop: {model.PredefinedWorkTimeStop}");
                Log.Debug($"Now: {now}");
                // Both ends of the window count: with start 08:00 and stop 17:00, both 08:00 and
                // 17:00 give WORK.
                if (model.PredefinedWorkTimeStart <= now && now <= model.PredefinedWorkTimeStop)
                {
                    new_state = TimeState.WORK;
                }
                else
                {
                    new_state = TimeState.IDLE;
                }
            }
            else
            {
                // An open RECORD takes precedence over an open BREAK. If both are finished or
                // missing, the state is IDLE.
                if (current_record != null && !(current_record.IsFinished))
                {
                    new_state = TimeState.WORK;
                }
                else if (current_break != null && !(current_break.IsFinished))
                {
                    new_state = TimeState.BREAK;
                }
                else
                {
                    new_state = TimeState.IDLE;
                }
            }
            Log.Debug($"=> new time state: {new_state}");
            bool is_time_working = (new_state == TimeState.WORK);
            // The working flag is written before the event is queued, so handlers see the updated
            // setting.
            _wrapper.Settings().Set(FrameworkSettings.TimeIsTimeWorking, is_time_working);
            _wrapper.LogTimeState();
            _setState(new_state);
        }
    }
}
