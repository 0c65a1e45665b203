/*
 * Service for TourplannerDensityModel records, with all behavior inherited from AbstractService.
 */
namespace ALVITIA.Retail.Tourplanner.Services {
	public sealed class TourplannerDensityService : ALVITIA.Framework.AbstractService<ALVITIA.Models.TourplannerDensityModel> { }
}
