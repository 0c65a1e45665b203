/*
 * Service for StaffUserModel records, with all behavior inherited from AbstractService.
 */
namespace ALVITIA.Retail.Tourplanner.Services {
	public sealed class StaffUserService : ALVITIA.Framework.AbstractService<ALVITIA.Models.StaffUserModel> { }
}
