/*
 * Starts the self test runner in the background for a given state, after refreshing the dynamic
 * server list and authentication and checking the database; it also resumes a run whose state was
 * stored in settings.
 */
using ALVITIA.Forms;
using ALVITIA.Logging;
using ALVITIA.Standard;
using ALVITIA.Tests;
using System.Threading.Tasks;

namespace ALVITIA.Framework
{
    public static class SelfTestsHelper
    {
        public static void Start(IWindowContext window_context, SelfTestsState given_state)
        {
            var wrapper = window_context.Wrapper;

            wrapper.Get<ServerService>().TryRetrieveDynamicServerList();
            wrapper.Get<ServerService>().TryAuthenticationOnDynamicServers();
            
            // Without a valid database the user sees a message box and no runner is started.
            if (!DatabaseSetup.HasValidDatabase(wrapper))
            {
                Dialogs.OpenMessageBox(window_context, "No valid database. Cannot do anything.");
                return;
            }

            Tasks.Forget(Task.Run(async () =>
            {
                var runner = new SelfTestsRunner(wrapper, window_context);
                await runner.RunAsync(given_state);
            }));
        }

        public static bool CheckForResume(IWindowContext window_context)
        {
            string setting_string = window_context.Wrapper.Settings().Get(TestsSettings.SelfTestsState);
            if (!string.IsNullOrEmpty(setting_string))
            {
                var state = setting_string.FromJson<SelfTestsState>(
                    true, false);
                // A stored string that does not yield a state falls through to false, so no run
                // starts.
                if (state != null)
                {
                    Start(window_context, state);
                    return true;
                }
            }
            return false;
        }
    }
}
