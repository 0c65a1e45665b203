using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using ALVITIA.Logging;
using ALVITIA.PlatformAndroid;
using ALVITIA.Standard;
using global::Android.App;
using global::Android.App.Job;
using global::Android.Content;
using Xunit;

namespace ALVITIA.Tests.Android
{
    [Collection(nameof(AndroidHostFixture))]
    public class BackgroundWorkTests
    {
        private readonly AndroidHostFixture _android;

        public BackgroundWorkTests(AndroidHostFixture android) => _android = android;

        [Fact]
        public void BootSetsTheAlarmTheAlarmSchedulesTheJobAndTheJobDoesTheBackgroundWork()
        {
            var host = _android.Host;
            var application = _android.Application;
            var alarms = (AlarmManager)application.GetSystemService(Context.AlarmService);
            var jobs = (JobScheduler)application.GetSystemService(Context.JobSchedulerService);
            var alarms_before = alarms.Alarms.ToArray();
            alarms.Alarms.Clear();
            // The work's server calls go to the server stand-in.
            var store = Path.Combine(Path.GetTempPath(), "alvitia-tests-android-server-" + Guid.NewGuid().ToString("N"));
            var server = ServerStandIn.ServerApp.Build(new[] { "--port", "0", "--store", store });
            server.StartAsync().GetAwaiter().GetResult();
            var settings = EntryPoint.Wrapper.Settings();
            var memory = new SettingsStorageParameters { Storage = SettingsStorage.UNKNOWN };
            var server_url = (string)settings.Get(ServerService.ServerUrlOverride);
            settings.Set(ServerService.ServerUrlOverride, server.Urls.First() + "/", memory);
            var worked = new TaskCompletionSource<string>();
            void handler(LogEntry entry)
            {
                if (entry.Message != null && entry.Message.EndsWith("foreground services: stop"))
                    worked.TrySetResult(entry.Message);
            }
            Log.AddHandler(handler);
            try
            {
                // The device boots: the app's boot receiver gets the broadcast.
                host.RunOnMainSync(() => new BootReceiver().OnReceive(application, new Intent(Intent.ActionBootCompleted)));

                var alarm = alarms.Alarms[AlarmReceiver.RequestCode];
                Assert.Equal(TimeSpan.FromMinutes(AlarmReceiver.DefaultIntervalMinutes).TotalMilliseconds, alarm.interval);
                var boot_job = jobs.Pending[0];
                // the alarm fires: its receiver schedules the job anew (the same id: it replaces the boot's)
                alarm.operation.Send();
                host.WaitForIdleSync();
                Assert.NotSame(boot_job, jobs.Pending[0]);
                Assert.Equal(Java.Lang.Class.FromType(typeof(MainForegroundJobService)).Name, jobs.Pending[0].Service.ClassName);

                // the job runs and starts the foreground service, whose pass of the background work ends
                Assert.True(worked.Task.Wait(TimeSpan.FromSeconds(60)));
                Assert.Equal("MainForegroundService: foreground services: stop", worked.Task.Result);
                Assert.Empty(jobs.Pending);
            }
            finally
            {
                Log.RemoveHandler(handler);
                if (server_url == null)
                    settings.Remove(ServerService.ServerUrlOverride, memory);
                else
                    settings.Set(ServerService.ServerUrlOverride, server_url, memory);
                server.StopAsync().GetAwaiter().GetResult();
                alarms.Alarms.Clear();
                foreach (var (request_code, set) in alarms_before)
                    alarms.Alarms[request_code] = set;
            }
        }
    }
}
