/*
 * A service for the tour planner team model whose behaviour comes entirely from AbstractService,
 * adding no members.
 */
using ALVITIA.Framework;
using ALVITIA.Models;
namespace ALVITIA.Retail.Tourplanner.Services
{
    public sealed class TourplannerTeamService : AbstractService<TourplannerTeamModel>
    {
        //-----------------------------------------------------------------
        // CREATE
        //

        public TourplannerTeamService()
        {
        }
    }
}
