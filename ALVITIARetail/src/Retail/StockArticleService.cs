using ALVITIA.Framework;
using ALVITIA.Models;

namespace ALVITIA.Retail
{
    /// <summary>
    /// Service for stock articles; reading, caching and writing come from the base service.
    /// </summary>
    public sealed class StockArticleService : AbstractService<StockArticleModel>
    {
    }
}
