using ALVITIA.Framework;
using ALVITIA.Models;

namespace ALVITIA.Retail
{
    /// <summary>
    /// Service for dunning items; reading, caching and writing come from the base service.
    /// </summary>
    public sealed class DunningItemService : AbstractService<DunningItemModel>
    {
    }
}
