/*
 * Supplies build settings for a local setup: one extra static server, plain-HTTP passwords
 * allowed, an hourly service interval, app titles, database file name and German as the only
 * visible language. Navigation to the main page opens SmtStartPage on the main thread and clears
 * history. Table sync uses two overloads: by name alone only a fixed list of configuration and
 * request tables qualifies, while the server-specific overload accepts every table.
 */
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Threading.Tasks;
using ALVITIA;
using ALVITIA.Forms;
using ALVITIA.Retail;
using ALVITIA.Standard;

namespace pelnodex
{
    public sealed class BuildConfig_Local : BuildConfig
    {
        /// <summary>
        /// Has no initializer and no setter, so it stays false.
        /// </summary>
        public override bool DebugQueries { get; }

        public override bool UseSyvonexAccountServer => false;

        public override bool AllowUnencryptedHttpPassword(Wrapper wrapper)
        {
            return true;
        }

        public override ImmutableArray<Server> GetStaticServers()
        {
            var servers = base.GetStaticServers();
            // Appends to the base list rather than replacing it; both URL callbacks ignore their
            // hint and return the same fixed address.
            servers = servers.Add(new Server((ServerIdentifier)1, ServerIdentifier.None, (TenantIdentifier)1, "jalvirio", "", "smt",
                hint => "http://203.0.113.10/",
                hint => "http://203.0.113.10/",
                true, true, true, true, true, ImmutableArray<string>.Empty));
            return servers;
        }

        /// <summary>
        /// 3600 seconds, so the service runs once an hour.
        /// </summary>
        public override int RunServiceIntervalInSeconds => 3600;

        protected override Task _navigateToMainPageAsync(IWindowContext window_context)
        {
            // Navigation runs on the main thread, and ClearHistory drops earlier pages so the
            // start page becomes the root.
            return MainThread.Of(window_context.Wrapper).InvokeOnMainThreadAsync<BasePageControl>(async () =>
                await window_context.GetNavigation().NavigateToAsync(SmtStartPage.GetInstance(window_context), NavigationFlags.ClearHistory));
        }

        public override bool IsTableSyncable(Wrapper wrapper, string table_name)
        {
            // Only these six table names pass this overload; any other name returns false.
            return StandardCollectionExtensions.IsAny(table_name, new[] { "_config", "acl_group", "app_config", "app_table", "user", "smt_request" });
        }

        public override bool IsTableSyncable(Wrapper wrapper, string table_name, Server server)
        {
            // The per-server check places no restriction on tables.
            return true;
        }

        public override string AppTitleLong { get; } = "JALVIRIO SMT";

        public override string AppTitleShort { get; } = "JALVIRIO SMT";

        public override string AppNameShort { get; } = "jalvirio-smt-v3";

        public override string DatabaseFileNameBase { get; } = "database-v10.sqlite";

        public override HashSet<string> VisibleLanguages { get; } = new HashSet<string> { "DE" };

        public override bool IsServiceLocationEnabled { get; } = true;

        public override bool IsServiceSyncEnabled { get; } = true;

        public override bool IsDatabaseCipherEnabled { get; } = true;
    }
}
