/*
 * Service for StaffUser2tenantModel records, with all behavior inherited from AbstractService.
 */
namespace ALVITIA.Retail.Tourplanner.Services {
	public sealed class StaffUser2tenantService : ALVITIA.Framework.AbstractService<ALVITIA.Models.StaffUser2tenantModel> { }
}
