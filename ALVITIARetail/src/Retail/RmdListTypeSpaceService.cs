/*
 * Data service for ListTypeRmdSpaceModel rows that keeps the base behaviour except for the lookup
 * mode, which it always reports as Result.
 */
using ALVITIA.Framework;
using System.Linq.Expressions;
using System.Collections.Immutable;
using Newtonsoft.Json;
using ALVITIA.Models;
using ALVITIA.DatabaseQueries.Extensions;
using ALVITIA.Standard;
using ALVITIA.DatabaseSchema;

namespace ALVITIA.Retail
{
    public class RmdListTypeSpaceService : AbstractService<ListTypeRmdSpaceModel>
    {
        public override LookupMode LookupMode
        {
            get
            {
                return LookupMode.Result;
            }
        }
    }
}
