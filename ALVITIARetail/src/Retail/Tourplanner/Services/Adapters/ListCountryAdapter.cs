/*
 * Binds ListCountryModel rows to the generic adapter base, passing the source to its constructor
 * unchanged.
 */
using ALVITIA.Models;
using ALVITIA.Retail.Adapters;

namespace ALVITIA.Retail.Tourplanner.Services.Adapters
{

  public sealed class ListCountryAdapter : AdapterService<ListCountryModel>
  {
    public ListCountryAdapter(AdapterSource source)
        : base(source)
    {
    }
  }
}
