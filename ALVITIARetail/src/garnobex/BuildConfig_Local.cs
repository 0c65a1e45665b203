/*
 * Build settings for a partner launcher variant. It adds one HTTPS server to the base list, runs
 * the service every ten minutes and uses its own database file name. Startup goes through
 * NavigateToFirstPage, which queues opening a new launcher page on the main thread and clears
 * navigation history. The async main-page hook is overridden to do nothing.
 */
using System.Collections.Immutable;
using System.Threading.Tasks;
using ALVITIA;
using ALVITIA.Forms;
using ALVITIA.Retail;
using ALVITIA.Standard;

namespace garnobex
{
    public sealed class BuildConfig_Local : BuildConfig
    {
        public override bool DebugQueries { get; } = false;

        public override ImmutableArray<Server> GetStaticServers()
        {
            // ImmutableArray.Add returns a new array, so the reassignment keeps the added server;
            // base servers come first.
            var result = base.GetStaticServers();
            result = result.Add(
                new Server(
                    1, 0, 1, "jalvirio", "", "valteria",
                    hint => "https://jalvirio.pos-backend.example/", // hostname (*0.*0)
                    hint => "https://api.jalvirio.pos-backend.example/", // hostname (*0.*0)
                    true, true, // sync
                    true, true, // backup
                    true, // queue check
                    ImmutableArray<string>.Empty // sync exceptions
                )
            );
            return result;
        }

        /// <summary>
        /// 600 seconds, which is ten minutes.
        /// </summary>
        public override int RunServiceIntervalInSeconds => 600;

        protected override Task _navigateToMainPageAsync(IWindowContext window_context)
        {
            // Returns an already finished task, so any call to this hook neither navigates nor
            // waits.
            return Task.CompletedTask;
        }

        public override void NavigateToFirstPage(IWindowContext window_context)
        {
            // BeginInvokeOnMainThread only queues the work, so this method returns before
            // navigation happens. Each call creates a new launcher page.
            MainThread.Of(window_context.Wrapper).BeginInvokeOnMainThread(() =>
            {
                window_context.GetNavigation().NavigateTo(new ALVITIA.Retail.PartnerLauncherPage(window_context), NavigationFlags.RemoveNavigationHistory);
            });
        }

        public override string AppTitleLong => "JALVIRIO VALTERIA Partner App Launcher";
        public override string AppTitleShort => "JALVIRIO VALTERIA Partner App Launcher";
        public override string AppNameShort => "jalvirio-valteria-partner-launcher-v3";
        public override string DatabaseFileNameBase => "database-v30.sqlite";
        /// <summary>
        /// English is the only visible language.
        /// </summary>
        public override System.Collections.Generic.HashSet<string> VisibleLanguages { get; } = new System.Collections.Generic.HashSet<string>() { "EN" };
        public override bool IsServiceLocationEnabled => true;
        public override bool IsServiceSyncEnabled => true;
        public override bool IsDatabaseCipherEnabled => true;
    }
}
