using ALVITIA.Framework;
using ALVITIA.Models;

namespace ALVITIA.Retail
{
    /// <summary>
    /// Service for vehicle types of the time tracking; reading, caching and writing come from the base service.
    /// </summary>
    public sealed class TimeListTypeVehicleService : AbstractService<TimeListTypeVehicleModel>
    {
    }
}
