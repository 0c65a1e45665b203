using ALVITIA.Models;

namespace ALVITIA.Framework
{
    /// <summary>
    /// Service for the server's app permissions of pages (read by StandardControlPermissionsService).
    /// </summary>
    public sealed class AppPermissionPageService : AbstractService<AppPermissionPageModel>
    {
    }
}
