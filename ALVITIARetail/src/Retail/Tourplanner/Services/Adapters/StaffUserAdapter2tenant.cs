/*
 * Adapter for StaffUser2tenantModel rows; the constructor only forwards the source to the generic
 * adapter base.
 */
using ALVITIA.Retail.Adapters;
using ALVITIA.Models;
using ALVITIA.Framework;

namespace ALVITIA.Retail.Tourplanner.Services.Adapters
{
  public sealed class StaffUserAdapter2tenant : AdapterService<StaffUser2tenantModel>
  {
    public StaffUserAdapter2tenant(AdapterSource source)
      : base(source)
    {
    }
  }
}
