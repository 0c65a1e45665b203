using System.Collections.Generic;
using System.Linq;
using ALVITIA.Framework;
using ALVITIA.Retail.Tourplanner.Services;
using ALVITIA.Standard;

namespace ALVITIA.Models
{
    public sealed partial class OperationShopModel
    {
        /// <summary>
        /// The users the tour planner put on this shop: for each tour that the shop's tourplanner
        /// rows of the operation's group name, its final user, else its candidate.
        /// </summary>
        public IReadOnlyList<User> GetUsers()
        {
            var group_id = GetOperation()?.operation_group_id ?? RowIdentifier.Zero;
            var shop_id = operation_shop_shop_id;
            var titles = _wrapper.Get<TourplannerShopService>()
                .GetBy(server_id, s => s.tourplanner_shop_shop_id == shop_id && s.tourplanner_shop_operation_group_id == group_id)
                .Select(s => s.tourplanner_shop_tourplanner_tour_title)
                .Where(t => !string.IsNullOrEmpty(t))
                .ToHashSet();
            if (titles.Count == 0)
            {
                return new List<User>();
            }
            var users = _wrapper.Get<UserService>();
            var guids = _wrapper.Get<TourplannerTourService>()
                .GetBy(server_id, t => t.tourplanner_tour_operation_group_id == group_id)
                .Where(t => titles.Contains(t.tourplanner_tour_title))
                .Select(t => t.tourplanner_tour_user_id_final != RowIdentifier.Zero ? t.tourplanner_tour_user_id_final : t.tourplanner_tour_user_id_candidate)
                .Where(user_id => user_id != RowIdentifier.Zero)
                .Select(user_id => users.GetById(server_id, user_id)?.guid)
                .Where(guid => !string.IsNullOrEmpty(guid))
                .Distinct();
            return _wrapper.Get<StandardUserService>().GetUsersByGuids(guids);
        }
    }
}
