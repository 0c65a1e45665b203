using ALVITIA.Framework;
using ALVITIA.Models;

namespace ALVITIA.Retail
{
    /// <summary>
    /// Service for user roles; reading, caching and writing come from the base service.
    /// </summary>
    public sealed class UserRoleService : AbstractService<UserRoleModel>
    {
    }
}
