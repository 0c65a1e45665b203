using ALVITIA.Framework;
using ALVITIA.Models;

namespace ALVITIA.Retail
{
    /// <summary>
    /// Service for access control groups; reading, caching and writing come from the base service.
    /// </summary>
    public sealed class AclGroupService : AbstractService<AclGroupModel>
    {
    }
}
