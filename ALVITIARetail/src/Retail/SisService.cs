using ALVITIA.Framework;
using ALVITIA.Models;

namespace ALVITIA.Retail
{
    /// <summary>
    /// Service for shop-in-shop systems; reading, caching and writing come from the base service.
    /// </summary>
    public sealed class SisService : AbstractService<SisModel>
    {
    }
}
