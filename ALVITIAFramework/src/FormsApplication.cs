/*
 * Base for a Xamarin.Forms app. The constructor builds the root page and makes it the main page.
 * It then runs the subclass's preload work off the UI thread, and afterwards navigates to the
 * first page on the main thread. Subclasses supply the root page context, the preload task and the
 * first navigation. Static properties hold app-wide values.
 */
using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using ALVITIA.DatabaseQueries;
using ALVITIA.Forms;
using ALVITIA.Logging;
using Xamarin.Forms;

namespace ALVITIA.Framework
{
    public abstract class FormsApplication : Application
    {
        protected readonly Wrapper _wrapper;
        protected readonly RootPageControl _root_page;

        protected abstract void _navigateToFirstPage();
        protected abstract Task _preloadAsync();
        /// <summary>
        /// This is called from the base constructor before the derived constructor body runs, so
        /// implementations must not rely on fields that body assigns.
        /// </summary>
        protected abstract IRootPageContext _getRootPageContext();

        public static string? LastCrashReport { get; set; }

        public static string? LinkUrl { get; set; } = null;
        /// <summary>
        /// A concurrent dictionary, so it can be read and written from several threads.
        /// </summary>
        public static ConcurrentDictionary<string, string> Parameters { get; set; } = new ConcurrentDictionary<string, string>();

        protected FormsApplication(IRootPageNativeContext root_native_context)
        {
            StartupPerformance.Add($"{GetType().Name}: FormsApplication: before new RootPageControl");
            _wrapper = root_native_context.GetWrapper();
            _root_page = new RootPageControl(_getRootPageContext(), root_native_context);
            StartupPerformance.Add($"{GetType().Name}: FormsApplication: after new RootPageControl");

            StartupPerformance.Add($"{GetType().Name}: FormsApplication: before setting root page as mainpage");
            MainPage = _root_page;
            StartupPerformance.Add($"{GetType().Name}: FormsApplication: after setting root page as mainpage");

            // The constructing thread's id is recorded as the main thread.
            DatabaseStats.MainThreadId = Environment.CurrentManagedThreadId;

            BasePageControl.StartNavigationProgress(_root_page);
            // Preload runs on a thread-pool thread and is not awaited, so the constructor returns
            // while the root page shows navigation progress.
            Tasks.Forget(Task.Run(async () =>
            {
                await _preloadAsync();

                // Navigation touches the UI, so it is posted back to the main thread once preload
                // has finished. An exception there is logged rather than escaping the posted
                // callback.
                MainThread.Of(_wrapper).BeginInvokeOnMainThread(() =>
                {
                    StartupPerformance.Add($"{GetType().Name}: FormsApplication: _navigateToFirstPage");
                    try
                    {
                        _navigateToFirstPage();
                    }
                    catch (Exception e)
                    {
                        Log.Error(e);
                    }
                });
            }));
        }

        protected override void OnStart()
        {
            StartupPerformance.Add($"{GetType().Name}: OnStart: begin of function");
        }

        protected override void OnSleep()
        {
        }

        protected override void OnResume()
        {
        }
    }
}
