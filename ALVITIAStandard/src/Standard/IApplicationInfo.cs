using System.Collections.Immutable;

namespace ALVITIA.Standard
{
    /// <summary>
    /// The app's names and build comment (the edition's <c>BuildConfig</c> on the app).
    /// </summary>
    public interface IApplicationInfo
    {
        string AppTitleLong { get; }
        string AppTitleShort { get; }
        string AppNameShort { get; }
        string BuildComment { get; }

        /// <summary>
        /// The servers the app is built for; none unless the app names them.
        /// </summary>
        ImmutableArray<Server> GetStaticServers() => ImmutableArray<Server>.Empty;

        /// <summary>
        /// The file name of the app's local database (in the internal app directory).
        /// </summary>
        string GetDatabaseFileName(Wrapper wrapper, DatabaseOptions options) => AppNameShort + ".sqlite";

        /// <summary>
        /// Whether the app syncs the table at all, and with the given server.
        /// </summary>
        bool IsTableSyncable(Wrapper wrapper, string table_name) => true;

        bool IsTableSyncable(Wrapper wrapper, string table_name, Server server) => true;

        /// <summary>
        /// Whether this build is an extended support release (kept on an older version).
        /// </summary>
        bool IsExtendedSupportRelease => false;

        /// <summary>
        /// Whether the account server may add servers (<see cref="ServerService.TryRetrieveDynamicServerList"/>).
        /// </summary>
        bool HasDynamicServers => false;
    }
}
