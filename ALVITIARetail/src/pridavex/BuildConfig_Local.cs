/*
 * Build settings for one app variant. It adds one HTTPS server to the base list, runs the service
 * once an hour, and offers Czech and English. It opens a new home page on the main thread with
 * navigation history cleared. Reading a user identifier from a link is handed straight to Router.
 */
using System.Collections.Immutable;
using System.Threading.Tasks;
using ALVITIA.Forms;
using ALVITIA.Retail;
using ALVITIA.Standard;

namespace pridavex
{
    public sealed class BuildConfig_Local : BuildConfig
    {
        public override bool DebugQueries { get; } = false;

        public override ImmutableArray<Server> GetStaticServers()
        {
            // ImmutableArray.Add returns a new array, so the result must be reassigned; base
            // servers stay ahead of the added one.
            var result = base.GetStaticServers();
            result = result.Add(
                new Server(
                    1, 0, 1, "qualevik", "", "valteria",
                    hint => "https://qualevik.pos-backend.example/", // hostname (*0.*0)
                    hint => "https://api.qualevik.pos-backend.example/", // hostname (*0.*0)
                    true, true, // sync
                    true, true, // backup
                    true, // queue check
                    ImmutableArray<string>.Empty // sync exceptions
                )
            );
            return result;
        }

        /// <summary>
        /// 3600 seconds, which is one hour.
        /// </summary>
        public override int RunServiceIntervalInSeconds => 3600;

        protected override Task _navigateToMainPageAsync(IWindowContext window_context)
        {
            // Creates a new HomePage on each call. The returned task finishes only after
            // navigation on the main thread has completed.
            return MainThread.Of(window_context.Wrapper).InvokeOnMainThreadAsync(async () =>
                await window_context.GetNavigation().NavigateToAsync(new HomePage(window_context), NavigationFlags.RemoveNavigationHistory)
            );
        }

        /// <summary>
        /// Passes the window context and url to Router unchanged and returns its result.
        /// </summary>
        public override string LinkGetUserIdentifier(IWindowContext window_context, string url)
        {
            return Router.GetUserIdentifier(window_context, url);
        }

        public override string AppTitleLong => "QUALEVIK POSMS";
        public override string AppTitleShort => "QUALEVIK POSMS";
        public override string AppNameShort => "qualevik-valteria-v3";
        public override string DatabaseFileNameBase => "database-v30.sqlite";
        /// <summary>
        /// Czech and English are the visible languages.
        /// </summary>
        public override System.Collections.Generic.HashSet<string> VisibleLanguages { get; } = new System.Collections.Generic.HashSet<string>() { "CZ", "EN" };
        public override bool IsServiceLocationEnabled => true;
        public override bool IsServiceSyncEnabled => true;
        public override bool IsDatabaseCipherEnabled => true;
    }
}
