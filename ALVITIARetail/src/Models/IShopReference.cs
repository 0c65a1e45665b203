using ALVITIA.Standard;

namespace ALVITIA.Models
{
    /// <summary>
    /// A row that belongs to a shop.
    /// </summary>
    public interface IShopReference
    {
        RowIdentifier shop_id { get; }
    }
}
