/*
 * Adapter for UserModel rows, forwarding its source to the generic base and adding nothing.
 */
using ALVITIA.Framework;
using ALVITIA.Models;
using ALVITIA.Retail.Adapters;

namespace ALVITIA.Retail.Tourplanner.Services.Adapters
{

  public sealed class UserAdapter : AdapterService<UserModel>
  {
    public UserAdapter(AdapterSource source)
      : base(source)
    {
    }
  }
}
