/*
 * Starts the app's background or foreground service only when the build config enables background
 * services. On API level 26 and higher it schedules a JobScheduler job. On lower levels it calls
 * StartService directly. The Type properties give the receiver and service types, and the methods
 * below use them to build their components and intents.
 */
using System;
using Android.Content;
using Android.OS;
using ALVITIA;
using ALVITIA.Framework;
using Android.App.Job;
using Java.Lang;
using ALVITIA.Standard;
using ALVITIA.Logging;

namespace ALVITIA.PlatformAndroid
{
    public static class MainServices
    {
        public static Type TypeBootReceiver { get { return typeof(BootReceiver); } }
        public static Type TypeAlarmReceiver { get { return typeof(AlarmReceiver); } }
        public static Type TypeMainBackgroundService { get { return typeof(MainBackgroundService); } }
        public static Type TypeMainForegroundService { get { return typeof(MainForegroundService); } }
        public static Type TypeMainBackgroundJobService { get { return typeof(MainBackgroundJobService); } }
        public static Type TypeMainForegroundJobService { get { return typeof(MainForegroundJobService); } }

        public static void StartNativeBackgroundService(Context context)
        {
            if (BuildConfig.Instance.IsBackgroundServiceEnabled)
            {
                var l_sdk_version = (int)Build.VERSION.SdkInt;
                // Level 26 is Android 8.0, which limits starting background services directly. A
                // scheduled job is used there instead.
                if (l_sdk_version >= 26) // O before O_MR1 
                {
					Log.Warning("start service with JobScheduler: " + TypeMainBackgroundJobService);
                    // Job id 0. Scheduling a job with an id that is already pending replaces that
                    // pending job.
                    var builder = new JobInfo.Builder(0, new Android.Content.ComponentName(context, Class.FromType(TypeMainBackgroundJobService)));
                    // The job runs no sooner than 1 second and no later than 20 seconds after
                    // scheduling. SetPersisted keeps it scheduled across device reboots.
                    builder.SetMinimumLatency(1000);
                    builder.SetOverrideDeadline(20000);
                    builder.SetPersisted(true);
                    var jobScheduler = (JobScheduler)context.GetSystemService(Context.JobSchedulerService);
                    jobScheduler.Schedule(builder.Build());
                }
                else
                {
					Log.Warning("start service with StartService: " + TypeMainBackgroundService);
                    context.StartService(new Intent(context, TypeMainBackgroundService));
                }
            }
            else
            {
                Log.Warning("dont start services because services are disabled!");
            }
        }
        
        public static void StartNativeForegroundService(Context context)
        {
            // The foreground service is gated by the same background-service flag.
            if (BuildConfig.Instance.IsBackgroundServiceEnabled)
            {
                var l_sdk_version = (int)Build.VERSION.SdkInt;
                // Same API 26 split as StartNativeBackgroundService, but using the foreground job
                // and service types.
                if (l_sdk_version >= 26) // O before O_MR1 
                {
					Log.Warning("start service with JobScheduler: " + TypeMainForegroundJobService);
                    var builder = new JobInfo.Builder(0, new Android.Content.ComponentName(context, Class.FromType(TypeMainForegroundJobService)));
                    builder.SetMinimumLatency(1000);
                    builder.SetOverrideDeadline(20000);
                    builder.SetPersisted(true);
                    var jobScheduler = (JobScheduler)context.GetSystemService(Context.JobSchedulerService);
                    jobScheduler.Schedule(builder.Build());
                }
                else
                {
					Log.Warning("start service with StartService: " + TypeMainForegroundService);
                    context.StartService(new Intent(context, TypeMainForegroundService));
                }
            }
            else
            {
                Log.Warning("dont start services because services are disabled!");
            }
        }
    }
}
