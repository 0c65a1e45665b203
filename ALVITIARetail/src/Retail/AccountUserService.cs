using ALVITIA.Framework;
using ALVITIA.Models;

namespace ALVITIA.Retail
{
    /// <summary>
    /// Service for users of the account server; reading, caching and writing come from the base service.
    /// </summary>
    public sealed class AccountUserService : AbstractService<AccountUserModel>
    {
    }
}
