using ALVITIA.Framework;
using ALVITIA.Models;

namespace ALVITIA.Retail
{
    /// <summary>
    /// Service for shop department assignees; reading, caching and writing come from the base service.
    /// </summary>
    public sealed class ShopDepartmentAssigneeService : AbstractService<ShopDepartmentAssigneeModel>
    {
    }
}
