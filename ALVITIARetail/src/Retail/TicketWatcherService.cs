using ALVITIA.Framework;
using ALVITIA.Models;

namespace ALVITIA.Retail
{
    /// <summary>
    /// Service for ticket watchers; reading, caching and writing come from the base service.
    /// </summary>
    public sealed class TicketWatcherService : AbstractService<TicketWatcherModel>
    {
    }
}
