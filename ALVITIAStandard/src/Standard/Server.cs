using System.Collections.Immutable;

namespace ALVITIA.Standard
{
    /// <summary>
    /// A server the app syncs with: its number, tenant, names and URLs and what the app may
    /// exchange with it. The editions list their servers (<c>BuildConfig.GetStaticServers</c>); the
    /// account server can add more (<see cref="ServerService.TryRetrieveDynamicServerList"/>).
    /// </summary>
    public sealed class Server
    {
        private readonly UrlFunc _url;
        private readonly UrlFunc _api_url;

        /// <param name="id">The server's number.</param>
        /// <param name="parentId">The server this one belongs to, or none.</param>
        /// <param name="tenantId">The tenant on the server.</param>
        /// <param name="name">The tenant's name.</param>
        /// <param name="role">The subtenant's name, or empty.</param>
        /// <param name="group">The project the server runs ("valteria", "tallerel", "account").</param>
        /// <param name="url">The server's base URL.</param>
        /// <param name="backupUrl">The URL of the server's API host; null: the base URL.</param>
        /// <param name="isVisible">Whether the user sees the server in server lists.</param>
        /// <param name="isSyncEnabled">Whether rows, files and logs are exchanged with the server.</param>
        /// <param name="isReadOnly">The editions' flag in this place (those that list their servers set
        /// it); uploads do not depend on it, they follow isSyncEnabled.</param>
        /// <param name="isLiveScanEnabled">Whether scans are looked up on the server while online.</param>
        /// <param name="isDocumentFormAssignmentEditable">Whether document forms may be reassigned.</param>
        /// <param name="documentTypes">The tables not synchronized with this server.</param>
        public Server(ServerIdentifier id, ServerIdentifier parentId, TenantIdentifier tenantId, string name, string role, string group,
            UrlFunc url, UrlFunc backupUrl, bool isVisible, bool isSyncEnabled, bool isReadOnly, bool isLiveScanEnabled,
            bool isDocumentFormAssignmentEditable, ImmutableArray<string> documentTypes)
        {
            ServerId = id;
            ParentServerId = parentId;
            TenantId = tenantId;
            TenantName = name ?? string.Empty;
            SubtenantName = role ?? string.Empty;
            ProjectName = group ?? string.Empty;
            _url = url;
            _api_url = backupUrl;
            IsVisible = isVisible;
            IsSyncEnabled = isSyncEnabled;
            IsReadOnly = isReadOnly;
            IsLiveScanEnabled = isLiveScanEnabled;
            IsDocumentFormAssignmentEditable = isDocumentFormAssignmentEditable;
            UnsynchronizedTables = documentTypes.IsDefault ? ImmutableArray<string>.Empty : documentTypes;
        }

        /// <summary>
        /// A visible server that syncs everything.
        /// </summary>
        public Server(ServerIdentifier id, ServerIdentifier parentId, TenantIdentifier tenantId, string name, string role, string group, UrlFunc url, UrlFunc backupUrl)
            : this(id, parentId, tenantId, name, role, group, url, backupUrl, true, true, false, false, false, ImmutableArray<string>.Empty)
        {
        }

        /// <summary>
        /// The same with the numbers as the editions write them.
        /// </summary>
        public Server(int id, int parentId, int tenantId, string name, string role, string group,
            UrlFunc url, UrlFunc backupUrl, bool isVisible, bool isSyncEnabled, bool isReadOnly, bool isLiveScanEnabled,
            bool isDocumentFormAssignmentEditable, ImmutableArray<string> documentTypes)
            : this((ServerIdentifier)id, (ServerIdentifier)parentId, (TenantIdentifier)tenantId, name, role, group, url, backupUrl,
                isVisible, isSyncEnabled, isReadOnly, isLiveScanEnabled, isDocumentFormAssignmentEditable, documentTypes)
        {
        }

        public ServerIdentifier ServerId { get; }
        public ServerIdentifier ParentServerId { get; }
        public TenantIdentifier TenantId { get; }
        public string TenantName { get; }
        public string SubtenantName { get; }
        public string ProjectName { get; }
        public bool IsVisible { get; }
        public bool IsSyncEnabled { get; }
        public bool IsReadOnly { get; }
        public bool IsLiveScanEnabled { get; }
        public bool IsDocumentFormAssignmentEditable { get; }
        public ImmutableArray<string> UnsynchronizedTables { get; }

        public string TenantDisplayName => TenantName.ToUpperInvariant();

        public string DisplayName => string.IsNullOrEmpty(SubtenantName) ? $"{TenantDisplayName} {ProjectName}" : $"{TenantDisplayName} {SubtenantName} {ProjectName}";

        public bool DownloadRows => IsSyncEnabled;
        public bool UploadRows => IsSyncEnabled;
        public bool DownloadFiles => IsSyncEnabled;
        public bool UploadFiles => IsSyncEnabled;
        public bool UploadLogs => IsSyncEnabled;

        /// <summary>
        /// The base URL for a request path, without a trailing slash.
        /// </summary>
        public string GetServerBaseUrl(string hint = "")
        {
            return (_url?.Invoke(hint) ?? string.Empty).TrimEnd('/');
        }

        /// <summary>
        /// The URL of the API host for a request path; the base URL where there is none.
        /// </summary>
        public string GetServerApiUrl(string hint = "")
        {
            var url = _api_url?.Invoke(hint);
            return string.IsNullOrEmpty(url) ? GetServerBaseUrl(hint) : url.TrimEnd('/');
        }

        /// <summary>
        /// Whether the wrapper's current user is known to this server.
        /// </summary>
        public bool IsAuthenticated(global::Wrapper wrapper)
        {
            var user = wrapper.AuthenticationDetails.CurrentUser;
            if (user == null || user.is_empty)
                return false;
            return wrapper.Get<ServerService>().GetAuthenticated(ServerId, user.user_guid) ?? user.TryGetServerSpecificUser(ServerId, out _);
        }

        /// <summary>
        /// Records whether the user logged in on this server online (<see cref="IsAuthenticated"/>).
        /// </summary>
        public void SetAuthenticated(global::Wrapper wrapper, string user_guid, bool is_authenticated)
        {
            wrapper.Get<ServerService>().SetAuthenticated(ServerId, user_guid, is_authenticated);
        }

        /// <summary>
        /// This server reached at another URL (both base and API).
        /// </summary>
        public Server WithUrl(string url)
        {
            return new Server(ServerId, ParentServerId, TenantId, TenantName, SubtenantName, ProjectName, _ => url, null,
                IsVisible, IsSyncEnabled, IsReadOnly, IsLiveScanEnabled, IsDocumentFormAssignmentEditable, UnsynchronizedTables);
        }

        /// <summary>
        /// The wrapper's server with that number, or null.
        /// </summary>
        public static Server From(global::Wrapper wrapper, ServerIdentifier server_id)
        {
            return wrapper.Get<ServerService>().GetById(server_id);
        }

        /// <summary>
        /// A server stands for its number where a server id is wanted.
        /// </summary>
        public static implicit operator ServerIdentifier(Server server) => server?.ServerId ?? ServerIdentifier.None;

        public override string ToString() => $"[Server {(int)ServerId}: {DisplayName}]";
    }
}
