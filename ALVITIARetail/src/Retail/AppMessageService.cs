using ALVITIA.Framework;
using ALVITIA.Models;

namespace ALVITIA.Retail
{
    /// <summary>
    /// Service for messages the server sends to the app; reading, caching and writing come from the base service.
    /// </summary>
    public sealed class AppMessageService : AbstractService<AppMessageModel>
    {
    }
}
