/*
 * Adapter for TourplannerTourModel rows; its only member is a constructor forwarding the source to
 * the generic base.
 */
using ALVITIA.Forms;
using ALVITIA.Framework;
using ALVITIA.Models;
using ALVITIA.Retail.Adapters;

namespace ALVITIA.Retail.Tourplanner.Services.Adapters
{
  public sealed class TourplannerTourAdapter : AdapterService<TourplannerTourModel>
  {
    public TourplannerTourAdapter(AdapterSource source)
          : base(source)
    {
    }
  }
}
