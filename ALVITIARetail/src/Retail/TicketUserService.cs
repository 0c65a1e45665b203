using ALVITIA.Framework;
using ALVITIA.Models;

namespace ALVITIA.Retail
{
    /// <summary>
    /// Service for ticket users; reading, caching and writing come from the base service.
    /// </summary>
    public sealed class TicketUserService : AbstractService<TicketUserModel>
    {
    }
}
