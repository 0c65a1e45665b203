using ALVITIA.Framework;
using ALVITIA.Models;

namespace ALVITIA.Retail
{
    /// <summary>
    /// Service for the country list.
    /// </summary>
    public sealed class ListCountryService : AbstractService<ListCountryModel>
    {
    }
}
