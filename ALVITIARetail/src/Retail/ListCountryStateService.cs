using ALVITIA.Framework;
using ALVITIA.Models;

namespace ALVITIA.Retail
{
    /// <summary>
    /// Service for the country-state list.
    /// </summary>
    public sealed class ListCountryStateService : AbstractService<ListCountryStateModel>
    {
    }
}
