/*
 * Adapter for TourplannerTeamModel rows, forwarding its source to the generic base and adding
 * nothing.
 */
using ALVITIA.Framework;
using ALVITIA.Models;
using ALVITIA.Retail.Adapters;

namespace ALVITIA.Retail.Tourplanner.Services.Adapters
{
  public sealed class TourplannerTeamAdapter : AdapterService<TourplannerTeamModel>
  {
    public TourplannerTeamAdapter(AdapterSource source)
        : base(source)
    {
    }
  }
}
