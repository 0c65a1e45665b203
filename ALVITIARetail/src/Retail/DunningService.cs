using ALVITIA.Framework;
using ALVITIA.Models;

namespace ALVITIA.Retail
{
    /// <summary>
    /// Service for dunnings; reading, caching and writing come from the base service.
    /// </summary>
    public sealed class DunningService : AbstractService<DunningModel>
    {
    }
}
