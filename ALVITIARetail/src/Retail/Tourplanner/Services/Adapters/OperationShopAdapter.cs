/*
 * Adapter for OperationShopModel rows, with no behaviour beyond the generic base it passes the
 * source to.
 */
using ALVITIA.Framework;
using ALVITIA.Models;
using ALVITIA.Retail.Adapters;

namespace ALVITIA.Retail.Tourplanner.Services.Adapters
{

  public sealed class OperationShopAdapter : AdapterService<OperationShopModel>
  {
    public OperationShopAdapter(AdapterSource source)
      : base(source)
    {
    }
  }
}
