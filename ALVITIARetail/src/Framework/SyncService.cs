/*
 * Builds the groups of sync processes that the app runs against its configured servers, one public
 * method per kind of sync. Every method reads the current server list from ServerService through
 * the inherited _wrapper. When that list is empty it returns SyncProcessGroup.GetEmpty; otherwise
 * it wraps one or more SyncProcess objects in a named SyncProcessGroup. Each SyncProcess gets a
 * description, its own child of the caller's logger collection, and lambdas that each build one
 * step from that process's collection. Nothing here invokes those lambdas, so no step is created
 * or run while a group is being built.
 */
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;

using ALVITIA.Compression;
using ALVITIA.Forms;
using ALVITIA.Network.Http;
using ALVITIA.Standard;
using ALVITIA.Framework.Extensions;

using Newtonsoft.Json;

namespace ALVITIA.Framework
{
    /// <summary>
    /// Declares no fields of its own. Every method reaches ServerService through _wrapper, which is
    /// not declared here, and passes that same wrapper to each group and process it creates.
    /// </summary>
    public sealed class SyncService : BaseService
    {
        #region Sync Types

        /// <summary>
        /// Full sync, built in four passes in a fixed order. With two servers that both have
        /// UploadLogs set, the list holds 2 log uploads, 2 regular syncs, 1 cache clear and 2 more
        /// log uploads. That makes 7 processes, each with its own child of logger.
        /// </summary>
        public SyncProcessGroup GetCompleteProcess(SyncLoggerCollection logger)
        {
            // The server list is read again on each call, and the returned group is an immutable
            // array of processes. A group therefore covers only the servers known when it was
            // built.
            ImmutableArray<Server> servers = _wrapper.Get<ServerService>().GetAll();

            // With no servers, not even the server-independent cache-clear process is built; the
            // caller gets the empty group.
            if (servers.Length == 0)
            {
                return (SyncProcessGroup.GetEmpty(_wrapper));
            }

            var processes = new List<SyncProcess>();

            foreach (Server server in servers)
            {
                // Only servers with UploadLogs set get this leading log-upload process; other
                // servers are skipped in this pass.
                if (server.UploadLogs)
                {
                    // The numeric argument is 1 when ProjectName equals "account" exactly (string
                    // == is ordinal and case-sensitive) and 10 for any other value, including
                    // null.
                    SyncLoggerCollection s = logger.CreateChildCollection(server.ProjectName == "account" ? 1 : 10, server.DisplayName);
                    // The lambda captures the foreach variable server. Since C# 5, each iteration
                    // gets a fresh variable, so a step built later still targets the server of its
                    // own iteration.
                    processes.Add(new SyncProcess(
                        _wrapper, "Upload logs to the the first server that supports it", s,
                        l => new SyncStep_UploadLog(l.CreateChildCollection(1, null), server)));
                }
            }

            foreach (var server in servers)
            {
                // Every server gets a regular sync process, whatever its UploadLogs setting.
                SyncLoggerCollection l1 = logger.CreateChildCollection(server.ProjectName == "account" ? 1 : 10, server.DisplayName);
                // Steps are listed as pre-sync, translation and config downloads, and resource
                // download. Then come log, thumbnail, row, file and shop-asset uploads, then data,
                // notification and file downloads, and finally post-sync. Each lambda gives its
                // step a child of the process's collection l, not of logger.
                processes.Add(new SyncProcess(
                        _wrapper, "Regular sync process to server " + server.DisplayName, l1,
                    l => new SyncStep_PreSync(l.CreateChildCollection(1, null), server),

                    l => new SyncStep_DownloadTranslation(l.CreateChildCollection(1, null), server),
                    l => new SyncStep_DownloadConfig(l.CreateChildCollection(1, null), server),

                    l => new SyncStep_DownloadResource(l.CreateChildCollection(5, null), server),

                    l => new SyncStep_UploadLog(l.CreateChildCollection(1, null), server),
                    l => new SyncStep_ThumbnailFile(l.CreateChildCollection(5, null), server),
                    l => new SyncStep_ThumbnailShopAsset(l.CreateChildCollection(5, null), server),
                    l => new SyncStep_UploadRow(l.CreateChildCollection(5, null), server),
                    l => new SyncStep_UploadFile(l.CreateChildCollection(2, null), server),
                    l => new SyncStep_UploadShopAsset(l.CreateChildCollection(2, null), server),

                    l => new SyncStep_DownloadData(l.CreateChildCollection(10, null), server),
                    l => new SyncStep_Notification(l.CreateChildCollection(1, null), server),
                    l => new SyncStep_DownloadFile(l.CreateChildCollection(10, null), server),

                    l => new SyncStep_PostSync(l.CreateChildCollection(1, null), server)));
            }

            // One cache clear, added once after all regular syncs rather than once per server. Its
            // collection is named "Clear caches" instead of after a server.
            processes.Add(new SyncProcess(
                        _wrapper, "Clear caches", logger.CreateChildCollection(1, "Clear caches"),
                    l => new SyncStep_ClearCache(l.CreateChildCollection(1, null))));

            // Repeats the first pass, so a server with UploadLogs set gets a log-upload process
            // both before and after the main syncs, in addition to the UploadLog step inside its
            // regular sync.
            foreach (Server server in servers)
            {
                if (server.UploadLogs)
                {
                    SyncLoggerCollection s = logger.CreateChildCollection(server.ProjectName == "account" ? 1 : 10, server.DisplayName);
                    processes.Add(new SyncProcess(
                        _wrapper, "Upload logs to the the first server that supports it", s,
                        l => new SyncStep_UploadLog(l.CreateChildCollection(1, null), server)));
                }
            }

            // ToImmutableArray fixes the process list in the order the passes added them.
            return (new SyncProcessGroup(_wrapper, "Normal Sync from SyncPage", processes.ToImmutableArray()));
        }

        /// <summary>
        /// Per server, only resource and file downloads. Select is lazy, but ToImmutableArray runs
        /// it at once, so CreateChildCollection is called on logger for each server, in server
        /// order, before the method returns.
        /// </summary>
        public SyncProcessGroup GetDownloadFileProcess(SyncLoggerCollection logger)
        {
            ImmutableArray<Server> servers = _wrapper.Get<ServerService>().GetAll();

            if (servers.Length == 0)
            {
                return (SyncProcessGroup.GetEmpty(_wrapper));
            }

            return (
                new SyncProcessGroup(
                    _wrapper, "Download File Sync",
                    servers.Select(server =>
                         new SyncProcess(
                            _wrapper, "SMT-specific file download sync from server " + server.DisplayName,
                            logger.CreateChildCollection(10, server.DisplayName),

                            l => new SyncStep_DownloadResource(l.CreateChildCollection(1, null), server),
                            l => new SyncStep_DownloadFile(l.CreateChildCollection(10, null), server)))
                        .ToImmutableArray()));
        }

        /// <summary>
        /// Background variant of the regular sync. It has no pre-sync or post-sync, no file or
        /// shop-asset uploads and no file download, and it uses DownloadDataBackground in place of
        /// DownloadData. UploadLog appears near the start and again as the last step.
        /// </summary>
        public SyncProcessGroup GetBackgroundPartialSyncProcess(SyncLoggerCollection logger)
        {
            ImmutableArray<Server> servers = _wrapper.Get<ServerService>().GetAll();

            if (servers.Length == 0)
            {
                return (SyncProcessGroup.GetEmpty(_wrapper));
            }

            return (
                new SyncProcessGroup(
                    _wrapper, "Background Partial Sync",
                    servers.Select(server =>
                         new SyncProcess(
                            _wrapper, "Partial sync process for background processes, with server " + server.DisplayName,
                            logger.CreateChildCollection(1, server.DisplayName),

                    l => new SyncStep_DownloadTranslation(l.CreateChildCollection(1, null), server),
                    l => new SyncStep_DownloadConfig(l.CreateChildCollection(1, null), server),
                    l => new SyncStep_DownloadResource(l.CreateChildCollection(1, null), server),

                    l => new SyncStep_UploadLog(l.CreateChildCollection(1, null), server),
                    l => new SyncStep_ThumbnailFile(l.CreateChildCollection(5, null), server),
                    l => new SyncStep_ThumbnailShopAsset(l.CreateChildCollection(5, null), server),
                    l => new SyncStep_UploadRow(l.CreateChildCollection(5, null), server),
                    l => new SyncStep_DownloadDataBackground(l.CreateChildCollection(20, null), server),


                    l => new SyncStep_Notification(l.CreateChildCollection(1, null), server),
                    l => new SyncStep_UploadLog(l.CreateChildCollection(1, null), server)))
                        .ToImmutableArray()));
        }

        /// <summary>
        /// One process per server with a single UploadLog step. Unlike GetCompleteProcess, it does
        /// not check UploadLogs, so every server in the list gets one.
        /// </summary>
        public SyncProcessGroup GetBackgroundUploadLogProcess(SyncLoggerCollection logger)
        {
            ImmutableArray<Server> servers = _wrapper.Get<ServerService>().GetAll();

            if (servers.Length == 0)
            {
                return (SyncProcessGroup.GetEmpty(_wrapper));
            }

            return (
                new SyncProcessGroup(
                    _wrapper, "Upload Log Sync",
                    servers.Select(server =>
                        new SyncProcess(
                            _wrapper, "Upload logs to the the first server that supports it, in background process",
                            logger.CreateChildCollection(1, server.DisplayName),
                            l => new SyncStep_UploadLog(l.CreateChildCollection(1, null), server)))
                                .ToImmutableArray()));
        }

        /// <summary>
        /// Upload-only per server: thumbnails for files and shop assets first, then rows, files and
        /// shop assets, ending with a log upload. No download step is included.
        /// </summary>
        public SyncProcessGroup GetOnlineModeSyncProcess(SyncLoggerCollection logger)
        {
            ImmutableArray<Server> servers = _wrapper.Get<ServerService>().GetAll();

            if (servers.Length == 0)
            {
                return (SyncProcessGroup.GetEmpty(_wrapper));
            }

            return (
                new SyncProcessGroup(
                    _wrapper, "Online Mode Sync",
                    servers.Select(server =>
                         new SyncProcess(
                            _wrapper, "'Online Mode' sync process with server " + server.DisplayName,
                            logger.CreateChildCollection(1, server.DisplayName),

                            l => new SyncStep_ThumbnailFile(l.CreateChildCollection(5, null), server),
                            l => new SyncStep_ThumbnailShopAsset(l.CreateChildCollection(5, null), server),
                            l => new SyncStep_UploadRow(l.CreateChildCollection(5, null), server),
                            l => new SyncStep_UploadFile(l.CreateChildCollection(2, null), server),
                            l => new SyncStep_UploadShopAsset(l.CreateChildCollection(2, null), server),
                            l => new SyncStep_UploadLog(l.CreateChildCollection(1, null), server)))
                        .ToImmutableArray()));
        }

        /// <summary>
        /// Each server's process carries its own ClearCache step after its data download. With
        /// three servers, the group therefore holds three cache-clear steps.
        /// </summary>
        public SyncProcessGroup GetEssentialSyncProcess(SyncLoggerCollection logger)
        {
            ImmutableArray<Server> servers = _wrapper.Get<ServerService>().GetAll();

            if (servers.Length == 0)
            {
                return (SyncProcessGroup.GetEmpty(_wrapper));
            }

            return (
                new SyncProcessGroup(
                    _wrapper, "Essential Sync",
                    servers.Select(server =>
                         new SyncProcess(
                            _wrapper, "'Essential' sync process (for downloading data after online password change), server " + server.DisplayName,
                            logger.CreateChildCollection(1, server.DisplayName),

                            l => new SyncStep_DownloadDataEssential(l.CreateChildCollection(1, null), server),
                            l => new SyncStep_ClearCache(l.CreateChildCollection(1, null))))
                                .ToImmutableArray()));
        }

        /// <summary>
        /// Prepared-database sync, built in five passes. With two servers of which one has
        /// UploadLogs set, the list holds 1 leading log upload, 1 database download, 2 partial
        /// syncs, 1 cache clear and 2 trailing log uploads, 7 processes in all.
        /// </summary>
        public SyncProcessGroup GetPreparedDatabaseProcess(SyncLoggerCollection logger)
        {
            ImmutableArray<Server> servers = _wrapper.Get<ServerService>().GetAll();

            if (servers.Length == 0)
            {
                return (SyncProcessGroup.GetEmpty(_wrapper));
            }

            var processes = new List<SyncProcess>();

            foreach (Server server in servers)
            {
                if (server.UploadLogs)
                {
                    // Same "account" rule as in GetCompleteProcess: 1 for that exact project name,
                    // 10 otherwise.
                    SyncLoggerCollection s = logger.CreateChildCollection(server.ProjectName == "account" ? 1 : 10, server.DisplayName);
                    processes.Add(new SyncProcess(
                        _wrapper, "Upload logs to the the first server that supports it", s,
                        l => new SyncStep_UploadLog(l.CreateChildCollection(1, null), server)));
                }
            }

            // A single database download shared by all servers. It is built once with no server
            // argument, the numeric value 3 and the collection name "Download Database".
            processes.Add(new SyncProcess(
                            _wrapper, "'Prepared Database' download process", logger.CreateChildCollection(3, "Download Database"),
                            l => new SyncStep_DownloadPreparedDatabase(l.CreateChildCollection(1, null))));

            foreach (Server server in servers)
            {
                // The per-server partial sync clears caches both before its downloads and as its
                // last step. It places UploadLog both before DownloadData and after Notification.
                processes.Add(new SyncProcess(
                    _wrapper, "Partial sync after downloading a prepared database, with server " + server.DisplayName,
                    logger.CreateChildCollection(1, server.DisplayName),

                    l => new SyncStep_ClearCache(l.CreateChildCollection(1, null)),
                    l => new SyncStep_DownloadTranslation(l.CreateChildCollection(1, null), server),
                    l => new SyncStep_DownloadConfig(l.CreateChildCollection(1, null), server),
                    l => new SyncStep_DownloadResource(l.CreateChildCollection(1, null), server),
                    l => new SyncStep_UploadLog(l.CreateChildCollection(1, null), server),
                    l => new SyncStep_DownloadData(l.CreateChildCollection(5, null), server),
                    l => new SyncStep_Notification(l.CreateChildCollection(1, null), server),
                    l => new SyncStep_UploadLog(l.CreateChildCollection(1, null), server),
                    l => new SyncStep_ClearCache(l.CreateChildCollection(1, null))));
            }

            // Another server-independent cache clear, after every server's partial sync. Each
            // partial sync has already ended with its own ClearCache step.
            processes.Add(new SyncProcess(
                        _wrapper, "Clear caches", logger.CreateChildCollection(1, "Clear caches"),
                    l => new SyncStep_ClearCache(l.CreateChildCollection(1, null))));

            // This closing pass skips the UploadLogs check, so every server gets a trailing
            // log-upload process. Only servers with UploadLogs set got the leading one.
            foreach (Server server in servers)
            {
                SyncLoggerCollection s = logger.CreateChildCollection(server.ProjectName == "account" ? 1 : 10, server.DisplayName);
                processes.Add(new SyncProcess(
                    _wrapper, "Upload logs to the the first server that supports it", s,
                    l => new SyncStep_UploadLog(l.CreateChildCollection(1, null), server)));
            }

            return (new SyncProcessGroup(_wrapper, "Prepared Database Sync", processes.ToImmutableArray()));
        }

        /// <summary>
        /// Same steps as GetOnlineModeSyncProcess, with one more UploadLog at the start, so each
        /// server's process both begins and ends with a log upload.
        /// </summary>
        public SyncProcessGroup GetSelfTestUploadProcess(SyncLoggerCollection logger)
        {
            ImmutableArray<Server> servers = _wrapper.Get<ServerService>().GetAll();

            if (servers.Length == 0)
            {
                return (SyncProcessGroup.GetEmpty(_wrapper));
            }

            return (
                new SyncProcessGroup(
                    _wrapper, "Self tests: upload process",
                    servers.Select(server =>
                         new SyncProcess(
                            _wrapper, "Self tests upload sync, with server " + server.DisplayName,
                            logger.CreateChildCollection(1, server.DisplayName),

                            l => new SyncStep_UploadLog(l.CreateChildCollection(1, null), server),
                            l => new SyncStep_ThumbnailFile(l.CreateChildCollection(5, null), server),
                            l => new SyncStep_ThumbnailShopAsset(l.CreateChildCollection(5, null), server),
                            l => new SyncStep_UploadRow(l.CreateChildCollection(5, null), server),
                            l => new SyncStep_UploadFile(l.CreateChildCollection(2, null), server),
                            l => new SyncStep_UploadShopAsset(l.CreateChildCollection(2, null), server),
                            l => new SyncStep_UploadLog(l.CreateChildCollection(1, null), server)))
                        .ToImmutableArray()));
        }

        #endregion Sync Types
    }
}
