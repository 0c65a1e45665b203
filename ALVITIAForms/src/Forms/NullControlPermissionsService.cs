/*
 * Builds control and page permissions from the Default factories with the flag set to true, and
 * Refresh does nothing because the service keeps no state.
 */
namespace ALVITIA.Forms
{
    using ALVITIA.AcccessControl;

    public sealed class NullControlPermissionsService : BaseService, IControlPermissionsService
    {
        ControlPermissions IControlPermissionsService.GetPermissions(ControlSecurityInfo info)
        {
            return ControlPermissions.Default(info, true);
        }

        PagePermissions IControlPermissionsService.GetPermissions(PageSecurityInfo info)
        {
            return PagePermissions.Default(info, true);
        }

        void IControlPermissionsService.Refresh()
        {
        }
    }
}
