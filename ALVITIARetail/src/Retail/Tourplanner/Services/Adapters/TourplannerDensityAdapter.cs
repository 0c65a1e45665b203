/*
 * Adapter for TourplannerDensityModel rows, adding nothing to the generic base beyond forwarding
 * the source.
 */
using ALVITIA.Framework;
using ALVITIA.Models;
using ALVITIA.Retail.Adapters;

namespace ALVITIA.Retail.Tourplanner.Services.Adapters
{
  public sealed class TourplannerDensityAdapter : AdapterService<TourplannerDensityModel>
  {
    public TourplannerDensityAdapter(AdapterSource source)
      : base(source)
    {
    }
  }
}
