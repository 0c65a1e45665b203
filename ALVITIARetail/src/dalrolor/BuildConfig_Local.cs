/*
 * Build settings for one app variant. It adds one static server to the base list and turns off
 * query debugging and the account-server option. It allows unencrypted HTTP passwords, runs the
 * service every ten minutes, and opens a shared start page instance on the main thread with
 * navigation history cleared. Table sync is limited to a short list of names by the two-argument
 * check, while the server-aware overload accepts every table.
 */
using System.Collections.Immutable;
using System.Threading.Tasks;
using ALVITIA;
using ALVITIA.Forms;
using ALVITIA.Retail;
using ALVITIA.Standard;

namespace dalrolor
{
    public sealed class BuildConfig_Local : BuildConfig
    {
        public override bool DebugQueries { get; } = false;
        public override bool UseSyvonexAccountServer { get; } = false;

        /// <summary>
        /// Returns true for every wrapper, with no condition.
        /// </summary>
        public override bool AllowUnencryptedHttpPassword(Wrapper wrapper)
        {
            return true;
        }

        public override System.Collections.Immutable.ImmutableArray<ALVITIA.Standard.Server> GetStaticServers()
        {
            // ImmutableArray.Add returns a new array rather than changing the existing one, so the
            // result must be reassigned; the base servers stay first in the list.
            var result = base.GetStaticServers();
            result = result.Add(
                new Server(
                    1, 0, 1, "dranodex", "", "smt",
                    hint => "http://203.0.113.10/", // hostname (*0.*0)
                    hint => "http://203.0.113.10/", // hostname (*0.*0)
                    true, true, // sync
                    true, true, // backup
                    true, // queue check
                    System.Collections.Immutable.ImmutableArray<string>.Empty // sync exceptions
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
            // Uses the page's GetInstance rather than creating a new page. The returned task
            // completes once the navigation on the main thread has finished.
            return MainThread.Of(window_context.Wrapper).InvokeOnMainThreadAsync(async () =>
                await window_context.GetNavigation().NavigateToAsync(SmtStartPage.GetInstance(window_context), NavigationFlags.RemoveNavigationHistory)
            );
        }

        public override bool IsTableSyncable(Wrapper wrapper, string table_name)
        {
            // True only for the six listed names as matched by IsAny; for example "user" passes
            // and "users" does not.
            return table_name.IsAny("_config", "acl_group", "app_config", "app_table", "user", "smt_request");
        }

        public override bool IsTableSyncable(Wrapper wrapper, string table_name, Server server)
        {
            // Every table passes for every server, whatever its name.
            return true;
        }

        public override string AppTitleLong => "DRANODEX SMT";
        public override string AppTitleShort => "DRANODEX SMT";
        public override string AppNameShort => "dranodex-smt-v3";
        public override string DatabaseFileNameBase => "database-v10.sqlite";
        /// <summary>
        /// German is the only visible language.
        /// </summary>
        public override System.Collections.Generic.HashSet<string> VisibleLanguages { get; } = new System.Collections.Generic.HashSet<string>() { "DE" };
        public override bool IsServiceLocationEnabled => true;
        public override bool IsServiceSyncEnabled => true;
        public override bool IsDatabaseCipherEnabled => true;
    }
}
