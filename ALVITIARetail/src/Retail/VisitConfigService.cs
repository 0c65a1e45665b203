using ALVITIA.Framework;
using ALVITIA.Models;

namespace ALVITIA.Retail
{
    /// <summary>
    /// Service for visit configurations.
    /// </summary>
    public sealed class VisitConfigService : AbstractService<VisitConfigModel>
    {
    }
}
