/*
 * Service for TourplannerPlanModel records, with all behavior inherited from AbstractService.
 */
namespace ALVITIA.Retail.Tourplanner.Services {
	public sealed class TourplannerPlanService : ALVITIA.Framework.AbstractService<ALVITIA.Models.TourplannerPlanModel> { }
}
