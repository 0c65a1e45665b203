using ALVITIA.Framework;
using ALVITIA.Models;

namespace ALVITIA.Retail
{
    /// <summary>
    /// Service for the app's table list from the server; reading, caching and writing come from the base service.
    /// </summary>
    public sealed class AppTableService : AbstractService<AppTableModel>
    {
    }
}
