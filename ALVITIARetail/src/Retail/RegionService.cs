using ALVITIA.Framework;
using ALVITIA.Models;

namespace ALVITIA.Retail
{
    /// <summary>
    /// Service for regions; reading, caching and writing come from the base service.
    /// </summary>
    public sealed class RegionService : AbstractService<RegionModel>
    {
    }
}
