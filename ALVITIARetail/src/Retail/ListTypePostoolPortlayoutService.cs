/*
 * Provides the postool port layout list as a service that inherits all behaviour from the generic
 * base.
 */
using ALVITIA.DatabaseSchema;
using ALVITIA.Framework;
using ALVITIA.Models;
using ALVITIA.Standard;

namespace ALVITIA.Retail
{
    public sealed class ListTypePostoolPortlayoutService : AbstractService<ListTypePostoolPortlayoutModel>
    {
    }
}
