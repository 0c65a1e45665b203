using ALVITIA.Framework;
using ALVITIA.Models;

namespace ALVITIA.Retail
{
    /// <summary>
    /// Service for shop department types; reading, caching and writing come from the base service.
    /// </summary>
    public sealed class ListTypeShopDepartmentService : AbstractService<ListTypeShopDepartmentModel>
    {
    }
}
