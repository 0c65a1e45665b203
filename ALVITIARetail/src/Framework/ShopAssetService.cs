/*
 * Exposes shop asset records through the generic service base, adding nothing.
 */
using ALVITIA.Models;

namespace ALVITIA.Framework
{
    public sealed class ShopAssetService : AbstractService<ShopAssetModel>
    {
    }
}
