using ALVITIA.Framework;
using ALVITIA.Models;

namespace ALVITIA.Retail
{
    /// <summary>
    /// Service for stocks; reading, caching and writing come from the base service.
    /// </summary>
    public sealed class StockService : AbstractService<StockModel>
    {
    }
}
