using Android.App;
using Android.App.Job;

namespace ALVITIA.PlatformAndroid
{
    /// <summary>
    /// The JobScheduler form of MainBackgroundService (API 26 and later): the job runs one pass of the
    /// background work and finishes when it is done.
    /// </summary>
    [Service(Exported = true, Permission = "android.permission.BIND_JOB_SERVICE")]
    public class MainBackgroundJobService : JobService
    {
        public override bool OnStartJob(JobParameters args)
        {
            MainForegroundServiceHandler.Init();
            MainForegroundServiceHandler.StartWorkAsync(this, nameof(MainBackgroundJobService), () => JobFinished(args, false)).Forget();
            // The work goes on after this returns: JobFinished ends the job.
            return true;
        }

        public override bool OnStopJob(JobParameters args) => false;
    }
}
