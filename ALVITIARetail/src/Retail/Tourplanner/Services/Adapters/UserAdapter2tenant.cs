/*
 * Adapter for User2tenantModel rows, forwarding its source to the generic base and adding nothing.
 */
using ALVITIA.Framework;
using ALVITIA.Models;
using ALVITIA.Retail.Adapters;

namespace ALVITIA.Retail.Tourplanner.Services.Adapters
{
  public sealed class UserAdapter2tenant : AdapterService<User2tenantModel>
  {
    public UserAdapter2tenant(AdapterSource source)
      : base(source)
    {
    }
  }
}
