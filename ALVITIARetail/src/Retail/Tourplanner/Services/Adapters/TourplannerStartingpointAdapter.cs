/*
 * Adapter for TourplannerStartingpointModel rows; construction just forwards the adapter source to
 * the generic base class.
 */
using ALVITIA.Framework;
using ALVITIA.Models;
using ALVITIA.Retail.Adapters;

namespace ALVITIA.Retail.Tourplanner.Services.Adapters
{

  public sealed class TourplannerStartingpointAdapter : AdapterService<TourplannerStartingpointModel>
  {
    public TourplannerStartingpointAdapter(AdapterSource source)
      : base(source)
    {
    }
  }
}
