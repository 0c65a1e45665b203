/*
 * Exposes list type validator records through the generic service base, adding nothing.
 */
using ALVITIA.Models;
using ALVITIA.SQLite;

namespace ALVITIA.Framework
{
    public class ListTypeValidatorService : AbstractService<ListTypeValidatorModel>
    {
    }
}
