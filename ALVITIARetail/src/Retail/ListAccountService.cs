using ALVITIA.Framework;
using ALVITIA.Models;

namespace ALVITIA.Retail
{
    /// <summary>
    /// Service for the account list.
    /// </summary>
    public sealed class ListAccountService : AbstractService<ListAccountModel>
    {
    }
}
