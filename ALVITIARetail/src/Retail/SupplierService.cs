using ALVITIA.Framework;
using ALVITIA.Models;

namespace ALVITIA.Retail
{
    /// <summary>
    /// Service for suppliers; reading, caching and writing come from the base service.
    /// </summary>
    public sealed class SupplierService : AbstractService<SupplierModel>
    {
    }
}
