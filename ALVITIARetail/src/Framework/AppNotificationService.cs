using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Threading.Tasks;
using ALVITIA.Models;
using ALVITIA.Standard;

namespace ALVITIA.Framework
{
    /// <summary>
    /// The in-app notifications (table app_notification): which are current, and whether any of
    /// them is not seen yet; listeners (the bell icon) hear of every change of that state.
    /// </summary>
    public sealed class AppNotificationService : AbstractService<AppNotificationModel>
    {
        private readonly object _lock = new object();
        private ImmutableArray<IAppNotificationStateListener> _listeners = ImmutableArray<IAppNotificationStateListener>.Empty;

        public AppNotificationState State { get; private set; } = AppNotificationState.NONE;

        public void AddListener(IAppNotificationStateListener listener)
        {
            lock (_lock)
            {
                if (!_listeners.Contains(listener))
                {
                    _listeners = _listeners.Add(listener);
                }
            }
        }

        public void RemoveListener(IAppNotificationStateListener listener)
        {
            lock (_lock)
            {
                _listeners = _listeners.Remove(listener);
            }
        }

        /// <summary>
        /// Not cancelled, started and not yet stopped (a stop time of zero means open-ended).
        /// </summary>
        public IReadOnlyList<AppNotificationModel> GetCurrentNotifications()
        {
            var now = UnixTimestamp.Now;
            return GetAll()
                .Where(n => !n.IsCancelled())
                .Where(n => n.app_notification_time_start <= now)
                .Where(n => n.app_notification_time_stop.UnixTimeSeconds == 0 || n.app_notification_time_stop > now)
                .ToList();
        }

        public AppNotificationState ComputeState()
        {
            var current = GetCurrentNotifications();
            if (current.Count == 0)
            {
                return AppNotificationState.NONE;
            }
            return current.Any(n => !n.IsSeen()) ? AppNotificationState.SOME_NEW : AppNotificationState.ALL_SEEN;
        }

        public async Task UpdateCurrentNotificationsAsync()
        {
            var state = await Task.Run(() => ComputeState());
            State = state;
            foreach (var listener in _listeners)
            {
                await listener.AppNotificationStateChangedAsync(state);
            }
        }

        public void UpdateStateThreaded()
        {
            Task.Run(async () =>
            {
                try
                {
                    await UpdateCurrentNotificationsAsync();
                }
                catch (System.Exception ex)
                {
                    Log.Error(ex);
                }
            });
        }
    }
}
