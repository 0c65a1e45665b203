using ALVITIA.Framework;
using ALVITIA.Models;

namespace ALVITIA.Retail
{
    /// <summary>
    /// Service for visits.
    /// </summary>
    public sealed class VisitService : AbstractService<VisitModel>
    {
    }
}
