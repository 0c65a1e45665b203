/*
 * Adapter for ShopModel rows, relying entirely on the generic adapter base.
 */
using ALVITIA.Retail.Adapters;
using ALVITIA.Models;

namespace ALVITIA.Retail.Tourplanner.Services.Adapters
{
  public sealed class ShopAdapter : AdapterService<ShopModel>
  {
    public ShopAdapter(AdapterSource source)
          : base(source)
    {
    }
  }
}
