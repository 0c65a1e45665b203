/*
 * Service for TourplannerShopModel records, with all behavior inherited from AbstractService.
 */
namespace ALVITIA.Retail.Tourplanner.Services {
	public sealed class TourplannerShopService : ALVITIA.Framework.AbstractService<ALVITIA.Models.TourplannerShopModel> { }
}
