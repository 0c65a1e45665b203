/*
 * Build settings for a partner variant. It adds one HTTPS server whose last constructor argument
 * is a list of table names, unlike the empty list used in the other variants. It sets a group of
 * feature flags: full and partial sync on, queue sync off, and no GPS or QR code setup. The main
 * page is an empty page shown on the main thread with navigation history cleared, and link routing
 * runs on the thread pool without being awaited.
 */
using System.Collections.Immutable;
using System.Threading.Tasks;
using ALVITIA;
using ALVITIA.Forms;
using ALVITIA.Retail;
using ALVITIA.Standard;

namespace vellevio
{
    public sealed class BuildConfig_Local : BuildConfig
    {
        /// <summary>
        /// A page with no content of its own, used as the main page target below.
        /// </summary>
        public class EmptyPage : BasePageControl
        {
            public EmptyPage(IWindowContext window_context) : base(window_context, string.Empty)
            {
            }
        }

        public override bool DebugQueries { get; } = false;

        public override ImmutableArray<Server> GetStaticServers()
        {
            // ImmutableArray.Add returns a new array, so the reassignment is needed to keep the
            // added server after the base servers.
            var result = base.GetStaticServers();
            result = result.Add(
                new Server(
                    1, 0, 1, "jalvirio", "", "valteria",
                    hint => "https://jalvirio.pos-backend.example/", // hostname (*0.*0)
                    hint => "https://api.jalvirio.pos-backend.example/", // hostname (*0.*0)
                    true, true, // sync
                    true, true, // backup
                    true, // queue check
                    System.Collections.Immutable.ImmutableArray.ToImmutableArray(new string[] { "ticket_tallerel", "action", "operation", "operation_shop", "product", "ticket", "ticket_ce", "ticket_tallerel", "inquiry", "stock", "stock_article", "stock_serial", "rmd_campaign", "rmd_graphic", "rmd_media", "rmd_space", "rmd_theme", "postool_layout", "postool_layout_rule", "postool_guideline" }) // sync exceptions
                )
            );
            return result;
        }

        /// <summary>
        /// Full and partial sync are on while queue sync is turned off.
        /// </summary>
        public override bool IsServiceFullSyncEnabled=>true;
        public override bool IsServicePartialSyncEnabled => true;
        public override bool IsServiceQueueSyncEnabled => false;
        public override bool IsGeneralLockEnabled => true;
        public override bool IsDatabaseCipherEnabled => true;
        /// <summary>
        /// GPS is not required and setup by QR code is not allowed.
        /// </summary>
        public override bool IsGpsRequired => false;
        public override bool IsQrCodeSetupAllowed => false;
        public override bool IsExitAppWithBackbuttonEnabled => true;
        public override bool CanGetSystemUsername => false;

        /// <summary>
        /// 3600 seconds, which is one hour.
        /// </summary>
        public override int RunServiceIntervalInSeconds => 3600;

        protected override Task _navigateToMainPageAsync(IWindowContext window_context)
        {
            // The explicit BasePageControl type argument selects the generic overload of
            // InvokeOnMainThreadAsync. A new EmptyPage is created each time.
            return MainThread.Of(window_context.Wrapper).InvokeOnMainThreadAsync<BasePageControl>(async () =>
                await window_context.GetNavigation().NavigateToAsync(new EmptyPage(window_context), NavigationFlags.RemoveNavigationHistory)
            );
        }

        public override void RouteLink(IWindowContext window_context, string url)
        {
            // Task.Run moves routing to the thread pool, and Tasks.Forget means this method
            // returns at once without waiting for the route to finish.
            Tasks.Forget(Task.Run(async () => await Router.RouteLink(window_context, url)));
        }

        public override string LinkGetUserIdentifier(IWindowContext window_context, string url)
        {
            // Passes the window context and url to Router unchanged and returns its result.
            return Router.GetUserIdentifier(window_context, url);
        }

        public override string AppTitleLong => "JALVIRIO VALTERIA (Partner)";
        public override string AppTitleShort => "JALVIRIO VALTERIA (Partner)";
        public override string AppNameShort => "jalvirio-valteria-partner-v3";
        public override string DatabaseFileNameBase => "database-v5.sqlite";
        /// <summary>
        /// German, English and Czech are the visible languages.
        /// </summary>
        public override System.Collections.Generic.HashSet<string> VisibleLanguages { get; } = new System.Collections.Generic.HashSet<string>() { "DE", "EN", "CZ" };
        public override bool IsServiceLocationEnabled => true;
        public override bool IsServiceSyncEnabled => true;
    }
}
