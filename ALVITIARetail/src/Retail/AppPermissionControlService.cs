using ALVITIA.Models;

namespace ALVITIA.Framework
{
    /// <summary>
    /// Service for the server's app permissions of controls (read by StandardControlPermissionsService).
    /// </summary>
    public sealed class AppPermissionControlService : AbstractService<AppPermissionControlModel>
    {
    }
}
