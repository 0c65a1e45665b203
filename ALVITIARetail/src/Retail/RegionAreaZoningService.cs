using ALVITIA.Framework;
using ALVITIA.Models;

namespace ALVITIA.Retail
{
    /// <summary>
    /// Service for the zoning of region areas; reading, caching and writing come from the base service.
    /// </summary>
    public sealed class RegionAreaZoningService : AbstractService<RegionAreaZoningModel>
    {
    }
}
