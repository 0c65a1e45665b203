using ALVITIA.Framework;
using ALVITIA.Models;

namespace ALVITIA.Retail
{
    /// <summary>
    /// Service for operation groups; reading, caching and writing come from the base service.
    /// </summary>
    public sealed class OperationGroupService : AbstractService<OperationGroupModel>
    {
    }
}
