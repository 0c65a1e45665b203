using Android.App;
using Android.App.Job;

namespace ALVITIA.PlatformAndroid
{
    /// <summary>
    /// The JobScheduler form of MainForegroundService (API 26 and later): the job starts the
    /// foreground service, which does the work under its notification, and is then finished.
    /// </summary>
    [Service(Exported = true, Permission = "android.permission.BIND_JOB_SERVICE")]
    public class MainForegroundJobService : JobService
    {
        public override bool OnStartJob(JobParameters args)
        {
            StartForegroundService(new Android.Content.Intent(this, typeof(MainForegroundService)));
            return false;
        }

        public override bool OnStopJob(JobParameters args) => false;
    }
}
