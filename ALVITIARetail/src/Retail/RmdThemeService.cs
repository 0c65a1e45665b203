/*
 * Data service for RmdThemeModel rows that adds nothing to what AbstractService already supplies.
 */
using System.Linq.Expressions;
using System.Collections.Immutable;
using Newtonsoft.Json;
using ALVITIA.Framework;
using ALVITIA.Models;
using ALVITIA.DatabaseQueries.Extensions;
using ALVITIA.Standard;
using ALVITIA.DatabaseSchema;
using ALVITIA.DatabaseQueries;

namespace ALVITIA.Retail
{
    public class RmdThemeService : AbstractService<RmdThemeModel>
    {
      
    }
}
