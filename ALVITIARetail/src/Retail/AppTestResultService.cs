using ALVITIA.Framework;
using ALVITIA.Models;

namespace ALVITIA.Retail
{
    /// <summary>
    /// Service for stored self-test results; reading, caching and writing come from the base service.
    /// </summary>
    public sealed class AppTestResultService : AbstractService<AppTestResultModel>
    {
    }
}
