/*
 * Adapter for OperationGroupModel rows, which TourplannerPlanAdapter resolves through the source
 * to load groups by id.
 */
using ALVITIA.Framework;
using ALVITIA.Models;
using ALVITIA.Retail.Adapters;

namespace ALVITIA.Retail.Tourplanner.Services.Adapters
{

  public sealed class OperationGroupAdapter : AdapterService<OperationGroupModel>
  {
    public OperationGroupAdapter(AdapterSource source)
        : base(source)
    {
    }
  }
}
