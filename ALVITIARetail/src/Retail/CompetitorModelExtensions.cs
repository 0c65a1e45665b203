using ALVITIA.Models;
using ALVITIA.Standard;

namespace ALVITIA.Retail
{
    public static class CompetitorModelExtensions
    {
        /// <summary>
        /// Places the competitor in a shop and department, as CompetitorPopmaterialModel.AssignToShop
        /// does: the department is always overwritten (a null one clears it); a different shop
        /// starts a new placement with a fresh delivery time and an epoch pickup time.
        /// </summary>
        public static void AssignToShop(this CompetitorModel competitor, ShopModel? shop, ShopDepartmentModel? shop_department)
        {
            competitor.competitor_shop_department_id = shop_department?.id ?? RowIdentifier.Zero;

            if (shop == null || competitor.competitor_shop_id == shop.id)
            {
                return;
            }

            competitor.competitor_shop_id = shop.id;
            competitor.competitor_time_delivery = UnixTimestamp.Now;
            competitor.competitor_time_pickup = UnixTimestamp.Epoch;
        }
    }
}
