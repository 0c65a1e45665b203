using ALVITIA.Framework;
using ALVITIA.Models;

namespace ALVITIA.Retail
{
    /// <summary>
    /// Service for ticket transitions (the status changes a ticket type offers).
    /// </summary>
    public sealed class TicketTransitionService : AbstractService<TicketTransitionModel>
    {
    }
}
