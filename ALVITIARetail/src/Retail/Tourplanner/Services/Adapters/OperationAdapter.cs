/*
 * Adapter for OperationModel rows, adding nothing beyond the generic base that receives the
 * source.
 */
using ALVITIA.Framework;
using ALVITIA.Models;
using ALVITIA.Retail.Adapters;

namespace ALVITIA.Retail.Tourplanner.Services.Adapters
{
  public sealed class OperationAdapter : AdapterService<OperationModel>
  {
    public OperationAdapter(AdapterSource source)
        : base(source)
    {
    }
  }
}
