/*
 * Adapter for TourplannerShopModel rows; construction just forwards the adapter source to the
 * generic base.
 */
using ALVITIA.Framework;
using ALVITIA.Models;
using ALVITIA.Retail.Adapters;

namespace ALVITIA.Retail.Tourplanner.Services.Adapters
{

  public sealed class TourplannerShopAdapter : AdapterService<TourplannerShopModel>
  {
    public TourplannerShopAdapter(AdapterSource source)
        : base(source)
    {
    }
  }
}
