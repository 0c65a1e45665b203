using ALVITIA.Framework;
using ALVITIA.Models;

namespace ALVITIA.Retail
{
    /// <summary>
    /// Service for the shops of an operation.
    /// </summary>
    public sealed class OperationShopService : AbstractService<OperationShopModel>
    {
    }
}
