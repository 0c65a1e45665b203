using ALVITIA.Framework;
using ALVITIA.Models;

namespace ALVITIA.Retail
{
    /// <summary>
    /// Service for operations.
    /// </summary>
    public sealed class OperationService : AbstractService<OperationModel>
    {
    }
}
