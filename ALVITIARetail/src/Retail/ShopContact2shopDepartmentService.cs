using System.Linq;
using ALVITIA.Framework;
using ALVITIA.Models;

namespace ALVITIA.Retail
{
    /// <summary>
    /// Service for the links between shop contacts and the departments of their shop.
    /// </summary>
    public sealed class ShopContact2shopDepartmentService : AbstractService<ShopContact2shopDepartmentModel>
    {
        /// <summary>
        /// The link of this contact to this department (on the contact's server), or null; with
        /// create_if_missing a new unsaved link is made instead of null.
        /// </summary>
        public ShopContact2shopDepartmentModel GetByShopContact(ShopContactModel shop_contact, ShopDepartmentModel shop_department, bool create_if_missing)
        {
            var link = GetBy(row => row.shop_contact_id == shop_contact.id && row.shop_department_id == shop_department.id)
                .FirstOrDefault(row => row.server_id == shop_contact.server_id);
            if ((link == null) && create_if_missing)
            {
                link = CreateModel(shop_contact.server_id);
                link.shop_contact_id = shop_contact.id;
                link.shop_department_id = shop_department.id;
            }
            return link;
        }
    }
}
