using ALVITIA.Framework;
using ALVITIA.Models;

namespace ALVITIA.Retail
{
    /// <summary>
    /// Service for user addresses.
    /// </summary>
    public sealed class UserAddressService : AbstractService<UserAddressModel>
    {
    }
}
