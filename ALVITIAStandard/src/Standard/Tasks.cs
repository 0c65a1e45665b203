using ALVITIA.Logging;

namespace ALVITIA.Standard
{
    public static class Tasks
    {
        /// <summary>
        /// Lets a task run on without awaiting it; a fault is logged instead of being lost.
        /// </summary>
        public static void Forget(this Task task)
        {
            if (task == null)
                return;
            task.ContinueWith(t => Log.Fatal(t.Exception.GetBaseException()), TaskContinuationOptions.OnlyOnFaulted | TaskContinuationOptions.ExecuteSynchronously);
        }
    }
}
