using ALVITIA.Framework;
using ALVITIA.Models;

namespace ALVITIA.Retail
{
    /// <summary>
    /// Service for region areas; reading, caching and writing come from the base service.
    /// </summary>
    public sealed class RegionAreaService : AbstractService<RegionAreaModel>
    {
    }
}
