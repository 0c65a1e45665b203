/*
 * Keeps no favorites: every menu item may be made a favorite, yet none ever is, because Add and
 * SetFavorite discard their input.
 */
namespace ALVITIA.Forms
{
    using System.Collections.Generic;

    public sealed class NullMenuFavoriteService : BaseService, IMenuFavoriteService
    {
        void IMenuFavoriteService.Add(IReadOnlyList<MenuItem> tab_items)
        {
        }

        bool IMenuFavoriteService.CanBeFavorite(MenuItem item)
        {
            return true;
        }

        bool IMenuFavoriteService.IsFavorite(MenuItem item)
        {
            return false;
        }

        void IMenuFavoriteService.SetFavorite(MenuItem item, bool isFavorite)
        {
        }
    }
}
