/*
 * Holds the build-wide settings of one app edition: feature flags, the database file name, static
 * servers, sync and cleanup rules, translation replacement rules and the navigation flow from the
 * first page into the app. Derived editions fill in the abstract members and override the virtual
 * defaults. DetermineInstance must run first; it picks the edition by reflection from the app name
 * and stores it in a static field that Instance reads. Several values are computed once and
 * cached, some per instance and some in statics shared by every instance, so later changes to
 * their inputs have no effect.
 */
using System;
using System.Collections.Immutable;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using ALVITIA;
using ALVITIA.Forms;
using ALVITIA.AppFramework;
using ALVITIA.Framework;
using ALVITIA.Logging;
using ALVITIA.Models;
using ALVITIA.Standard;

public abstract class BuildConfig : ALVITIA.Standard.IApplicationInfo
{
    public virtual int DatabaseVersion { get { return 21; } }

    /// <summary>
    /// The "-v3" suffix is removed before lowering and the removal is case-sensitive, so
    /// "Retail-v3" gives "retail" but "Retail-V3" gives "retail-v3".
    /// </summary>
    public virtual string AppDirectoryName { get { return AppNameShort.Replace("-v3", "").ToLowerInvariant(); } }
    public virtual bool UseSyvonexAccountServer { get { return true; } }

    /// <summary>
    /// A null branch counts as empty and gives false; the check is a substring match anywhere in
    /// the branch name, so "feature-esr-fix" also counts.
    /// </summary>
    public virtual bool IsExtendedSupportRelease { get { return ((Platform.MSBuild.GitBranch ?? string.Empty).Contains("esr")); } }

    /// <summary>
    /// Unlike the other flags this one is settable at runtime and starts as true.
    /// </summary>
    public bool IsRijndaelSupported { get; set; } = true;

    public virtual System.Collections.Generic.HashSet<string> VisibleLanguages { get; } = new System.Collections.Generic.HashSet<string>(new[] { "DE", "EN", "CZ" });

    public abstract string AppTitleLong { get; }
    public abstract string AppTitleShort { get; }
    public abstract string AppNameShort { get; }
    public string BuildComment
    {
        get
        {
            // The build time is stored as a Unix timestamp in seconds and shown in local time.
            return "Branch: " + Platform.MSBuild.GitBranch + " \nBuild timestamp: " + UnixTimestamp.FromUnixTimeSeconds(Platform.MSBuild.BuildUnixTimestamp.ToLong()).FormatLocal();
        }
    }

    public abstract string DatabaseFileNameBase { get; }
    private string _database_filename_cached;

    /// <summary>
    /// The name is built on the first call and cached for the life of the instance; wrapper and
    /// options are not read, so later calls with other arguments get the same name. For example,
    /// base "retail" on a branch containing "esr" gives "retail_esr".
    /// </summary>
    public string GetDatabaseFileName(Wrapper wrapper, DatabaseOptions options)
    {
        if (_database_filename_cached != null)
        {
            return _database_filename_cached;
        }

        var parts = new StringBuilder();
        parts.Append(DatabaseFileNameBase);

        if (IsExtendedSupportRelease)
        {
            parts.Append("_esr");
        }

        return _database_filename_cached = parts.ToString();
    }

    public abstract bool DebugQueries { get; }
    public virtual bool HasDynamicServers { get { return true; } }

    /// <summary>
    /// Static and built once per process, so every edition shares this one-element server list.
    /// </summary>
    private static ImmutableArray<Server> _static_servers_with_account = ImmutableArray.ToImmutableArray(
        new []
        {
            new Server(ServerIdentifier.Server99, ServerIdentifier.None, TenantIdentifier.Server99, "dk", "", "account",
                new UrlFunc((hint) => "https://login.sample-host.example/"), new UrlFunc ((hint) => "https://login.sample-host.example/")),
        });

    public virtual ImmutableArray<Server> GetStaticServers()
    {
        // Gives the one account server when UseSyvonexAccountServer is true, otherwise an empty
        // array.
        return (UseSyvonexAccountServer)
                    ? _static_servers_with_account
                    : ImmutableArray<Server>.Empty;
    }

    public virtual bool IsBackgroundServiceEnabled { get { return true; } }
    public abstract bool IsServiceLocationEnabled { get; }
    public abstract bool IsServiceSyncEnabled { get; }
    public virtual bool IsServiceFullSyncEnabled { get { return true; } }
    public virtual bool IsServicePartialSyncEnabled { get { return true; } }
    public virtual bool IsServiceQueueSyncEnabled { get { return true; } }

    public virtual bool IsGeneralLockEnabled { get { return true; } }
    public virtual bool IsGpsRequired { get { return true; } }
    public abstract bool IsDatabaseCipherEnabled { get; }
    public abstract int RunServiceIntervalInSeconds { get; }

    public bool UseUnencryptedHttpForPing(Wrapper wrapper)
    {
        // Returns true whatever wrapper is passed.
        return true;
    }
    /// <summary>
    /// Plain http carries the password only to a server URL override on this machine's loopback
    /// (a local test server), where it does not cross a network; editions may allow more.
    /// </summary>
    public virtual bool AllowUnencryptedHttpPassword(Wrapper wrapper) { return Uri.TryCreate((string)wrapper.Settings().Get(ServerService.ServerUrlOverride), UriKind.Absolute, out var url) && url.IsLoopback; }

    public virtual bool CanGetSystemUsername { get { return true; } }
    public virtual bool SendUserGuidToServer { get { return true; } }
    public virtual bool SendUserIdToServer { get { return true; } }
    public virtual bool SendUserNameToServer { get { return true; } }
    public virtual bool SendPasswordToServer { get { return true; } }
    public virtual bool UsePingWithAuth { get { return true; } }
    public virtual bool ForValidUserRequirePhoneNumber { get { return true; } }
    public virtual bool UseAutoLoginSameDay { get { return true; } }
    public virtual bool IsQrCodeSetupAllowed { get { return true; } }
    public virtual bool IsCheckEndOfLifeEnabled { get { return true; } }

    public virtual bool IsExitAppWithBackbuttonEnabled { get { return false; } }

    public virtual bool IsMenuIconVisible { get { return true; } }
    public virtual bool IsSyncIconVisible { get { return true; } }
    public virtual bool IsHelpIconVisible { get { return true; } }
    public virtual bool IsTimeIconVisible { get { return true; } }

    public async Task NavigateToMainPageAsync(IWindowContext window_context)
    {
        // A pending self-test resume takes over navigation and the edition's main page is not
        // opened.
        if (SelfTestsHelper.CheckForResume(window_context)) { return; }

        await _navigateToMainPageAsync(window_context);
    }

    /// <summary>
    /// With a language already set, Setup runs at once; otherwise the language page replaces the
    /// current page and calls Setup after the user picks one.
    /// </summary>
    public virtual void NavigateToFirstPage(IWindowContext window_context)
    {
        var wrapper = window_context.Wrapper;

        if (ALVITIA.Framework.Authentication.UserHasLanguage(wrapper))
        {
            Setup();
        }
        else
        {
            window_context.GetNavigation().NavigateTo(
                    new ALVITIA.Framework.UserLanguagePage(window_context, () => Setup()),
                    NavigationFlags.DeleteCurrentPageFromNavigationStack);
        }

        void Setup()
        {
            // Translation assets are extracted synchronously if absent, and the step is timed by
            // Watcher.
            if (!wrapper.Get<ITranslationAssetService>().CheckTranslationAssetsExist())
            {
                Watcher.Start(typeof(FormsApplication), "ExtractTranslationAssets");
                wrapper.Get<ITranslationAssetService>().ExtractTranslationAssets();
                Watcher.Stop();
            }

            // auto_user comes from AutoSetupPage, or is default (both parts null) when that page
            // is skipped.
            async Task setup_with_auto_user((string username, string password) auto_user)
            {
                if (!wrapper.Get<ITranslationAssetService>().CheckTranslationAssetsExist())
                {
                    Watcher.Start(typeof(FormsApplication), "ExtractTranslationAssets");
                    wrapper.Get<ITranslationAssetService>().ExtractTranslationAssets();
                    Watcher.Stop();

                    Watcher.Start(typeof(FormsApplication), "DownloadPoFiles");
                    // The .po download runs in the background and only when the ping service
                    // thinks the device is online; Watcher stops right after it is scheduled, so
                    // the timing covers only the start, not the download.
                    Tasks.Forget(Task.Run(() =>
                    {
                        if (wrapper.Get<PingService>().IsOnlineProbably())
                        {
                            wrapper.Get<ITranslationAssetService>().DownloadPoFiles(window_context, null, new DummySyncDiagnostics());
                        }
                    }));
                    Watcher.Stop();
                }

                // A complete profile leads to the login page if the database is valid after setup,
                // otherwise to the prepared database download; an incomplete profile leads to
                // login verification with auto_user.
                if (Authentication.UserHasCompleteProfile(window_context.Wrapper))
                {
                    await DatabaseSetup.SetupDatabaseAccessAsync(window_context.Wrapper);

                    if (DatabaseSetup.HasValidDatabase(window_context.Wrapper))
                    {
                        await MainThread.Of(wrapper).InvokeOnMainThreadAsync(async () => await LoginPage.NavigateToLoginPageAsync(window_context));
                    }
                    else
                    {
                        await window_context.GetNavigation().NavigateToAsync(
                            new DownloadPreparedDatabasePage(window_context),
                            NavigationFlags.DeleteCurrentPageFromNavigationStack);
                    }
                }
                else
                {
                    Log.Information("Device User has an incomplete profile: " + window_context.Wrapper.AuthenticationDetails.DeviceUser);
                    await window_context.GetNavigation().NavigateToAsync(
                        new UserVerifyLoginPage(window_context, auto_user),
                        NavigationFlags.DeleteCurrentPageFromNavigationStack);
                }
            }

            // Test mode skips AutoSetupPage even when the profile is incomplete.
            if (Authentication.UserHasCompleteProfile(window_context.Wrapper) || Platform.TestMode)
            {
                // goto page and delete current page
                Tasks.Forget(setup_with_auto_user(default));
            }
            else
            {
                window_context.GetNavigation().NavigateTo(
                    new AutoSetupPage(window_context, (x) => Tasks.Forget(setup_with_auto_user(x))),
                    NavigationFlags.DeleteCurrentPageFromNavigationStack);
            }
        }
    }

    protected abstract Task _navigateToMainPageAsync(IWindowContext window_context);

    public virtual void RouteLink(IWindowContext window_context, string url)
    {}

    public virtual string LinkGetUserIdentifier(IWindowContext window_context, string url)
    { return null; }

    /// <summary>
    /// The server's base URL and file guid make a 700x700 thumbnail URL. For FileModel with guid
    /// "abc" the result is the base URL plus
    /// "/app/api/view-file/file_guid/abc/thumb/1/resolution/700x700". The type test is exact, so
    /// subclasses of these models and any other T give null, as does an empty guid.
    /// </summary>
    public virtual string GetFileDownloadUrl<T>(Wrapper wrapper, T file, ServerIdentifier server_id) where T : IFileModel
    {
        var server = Server.From(wrapper, server_id);

        if (typeof(T) == typeof(ShopAssetModel))
        {
            return string.IsNullOrEmpty(file.guid)
                    ? null
                    : server.GetServerBaseUrl("app/api/view-shop-asset") + "/app/api/view-shop-asset/shop_asset_guid/" + file.guid + "/thumb/1/resolution/700x700";
        }

        if (typeof(T) == typeof(FileModel))
        {
            return string.IsNullOrEmpty(file.guid)
                    ? null
                    : server.GetServerBaseUrl("app/api/view-file") + "/app/api/view-file/file_guid/" + file.guid + "/thumb/1/resolution/700x700";
        }

        return null;
    }

    /// <summary>
    /// Static cache shared by all instances: once filled, the rules stay for the process even if a
    /// different edition becomes Instance.
    /// </summary>
    private static ImmutableArray<(string key, string value)>? _replacement_rules = null;

    public virtual ImmutableArray<(string key, string value)> GetTranslationReplacementRules()
    {
        if (!_replacement_rules.HasValue)
        {
            // The key comes from the app name, e.g. "my-shop-v3" becomes "my_shop replacement
            // rules", and is looked up as a translation with a "#" prefix.
            var rule_key = (AppNameShort.Replace("-v3", "").ToLowerInvariant().Replace("-", "_") + " replacement rules");
            var rule_lines = ("#" + rule_key).Translate();

            // An empty result, or one still holding the word "replacement", counts as no rules and
            // caches an empty array.
            if ((string.IsNullOrEmpty(rule_lines)) || (rule_lines.Contains("replacement")))
            {
                // no replacement rules
                Log.Native("no replacement rules found: " + rule_key + " (" + rule_lines + ")");
                _replacement_rules = ImmutableArray<(string key, string value)>.Empty;
            }
            else
            {
                Log.Native("replacement rules found: " + rule_key + ": " + rule_lines);
                // Rules are separated by "//" and each splits on '='; "a=b//c=d" gives (a,b) and
                // (c,d). A rule without '=' gets equal key and value, and "a=b=c" gives (a,c).
                _replacement_rules = rule_lines
                    .Split(new[] { "//" }, StringSplitOptions.RemoveEmptyEntries)
                    .Select(l => l.Split('='))
                    .Select(l => (key: l.First(), value: l.Last()))
                    .ToImmutableArray();
            }
        }
        return _replacement_rules.Value;
    }

    /// <summary>
    /// Tables left out of sync are matched by exact name or by prefix; wrapper is not read.
    /// </summary>
    public virtual bool IsTableSyncable(Wrapper wrapper, string table_name)
    {
        if (table_name == "file") { return false; }
        if (table_name == "shop_asset") { return false; }
        if (table_name == "app_user_activity") { return false; }
        if (table_name.StartsWith("staff")) { return false; }
        if (table_name.StartsWith("smt")) { return false; }
        return true;
    }

    public virtual bool IsTableSyncable(Wrapper wrapper, string table_name, Server server)
    {
        // The server's own unsynchronized list wins. Then the account project syncs only
        // account_user, and every other server, or a null one, syncs everything except
        // account_user.
        var unsynced_tables = server?.UnsynchronizedTables;
        if ((unsynced_tables != null) && (unsynced_tables.Contains(table_name)))
        {
            return false;
        }

        // hardcoded... no constant defined... BAD BAD BAD
        if (server?.ProjectName == "account")
        {
            return table_name == "account_user";
        }

        return table_name != "account_user";
    }

    /// <summary>
    /// Decides whether a table is cleaned up on this pass; some tables always are, others only at
    /// random with a per-prefix chance.
    /// </summary>
    public bool ShouldDoTableCleanup(ALVITIA.DatabaseSchema.Table table)
    {
        if (table == null)
        {
            return false;
        }

        var name = table.TableName;
        // One random draw serves all the threshold checks below, and it is taken even when a fixed
        // rule then decides.
        var r = _random.NextDouble();

        // Exact names win over the prefix rules, so "app_config" and "list" always count, while
        // "list_x" or "app_x" get a 70% chance.
        if (name.IsAny("user", "user2tenant", "expression_function", "expression_playground", "app_permission_control", "app_permission_page", "app_message", "app_notification", "app_config", "time_user", "_legal", "_legal_consent", "list"))
        {
            return true;
        }

        if (name.EndsWithAny("_rule", "_field", "_form_data", "_visibility"))
        {
            return true;
        }

        if (name.StartsWithAny("app", "_", "list")) { return r < 0.7; }
        if (name.StartsWithAny("stock")) { return r < 0.01; }
        if (name.StartsWithAny("product")) { return r < 0.02; }
        if (name.StartsWithAny("action")) { return r < 0.1; }
        // Tables starting with "request" or "ticket_" always count, except "ticket_ce", which
        // falls through to the 20% default.
        if ((name.StartsWithAny("request", "ticket_")) && (name != "ticket_ce")) { return true; }

        return r < 0.2;
    }

    private static Random _random = new Random();

    #region Instance determination

    public static BuildConfig Instance
    {
        // Throws when DetermineInstance has not run or could not create an edition.
        get { return _instance ?? throw new Exception("No BuildConfig defined."); }
    }

    private static BuildConfig _instance = null;

    public static bool HasInstance => _instance != null;

    public static void DetermineInstance(string app_name)
    {
        // The name is lowered, '-' becomes '_' and "_v3" is removed, so "Retail-v3" looks up the
        // type "retail.BuildConfig_Local" in this assembly.
        app_name = (app_name ?? string.Empty).ToLower().Replace("-", "_").Replace("_v3", "");

        BuildConfig result = null;

        try
        {
            var class_type_name = app_name + ".BuildConfig_Local";
            var type = typeof(BuildConfig).Assembly.GetType(class_type_name);
            if (type == null)
            {
                throw new Exception("BuildConfig type not found: " + class_type_name);
            }

            // nonPublic allows an edition with a non-public parameterless constructor.
            result = (BuildConfig)Activator.CreateInstance(type, nonPublic: true);
        }
        catch (Exception e)
        {
            // Failures are only printed to the console; the instance then becomes null, so
            // HasInstance is false and Instance throws.
            Console.WriteLine(e);
        }

        // Each call replaces any earlier instance, including with null on failure.
        _instance = result;
    }

    /// <summary>
    /// The explicit interface members forward to the public abstract and computed properties, so
    /// derived editions implement them only once.
    /// </summary>
    string IApplicationInfo.AppTitleLong { get { return AppTitleLong; } }
    string IApplicationInfo.AppTitleShort { get { return AppTitleShort; } }
    string IApplicationInfo.AppNameShort { get { return AppNameShort; } }
    string IApplicationInfo.BuildComment { get { return BuildComment; } }

    public string Slot { get { return ""; } }

    #endregion
}
