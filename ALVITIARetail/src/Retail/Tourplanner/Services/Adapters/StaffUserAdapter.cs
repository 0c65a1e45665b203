/*
 * Adapter for StaffUserModel rows; the constructor only forwards the source to the generic base.
 */
using ALVITIA.Framework;
using ALVITIA.Models;
using ALVITIA.Retail.Adapters;

namespace ALVITIA.Retail.Tourplanner.Services.Adapters
{
  public sealed class StaffUserAdapter : AdapterService<StaffUserModel>
  {
    public StaffUserAdapter(AdapterSource source)
      : base(source)
    {
    }
  }
}
