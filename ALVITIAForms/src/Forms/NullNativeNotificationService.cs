/*
 * Shows and hides no native notifications, and both calls return false for any template.
 */
namespace ALVITIA.Forms
{
    public sealed class NullNativeNotificationService : BaseService, INativeNotificationService
    {
        public bool EnsureShowNotification(INotificationTemplate template)
        {
            return false;
        }

        public bool EnsureHideNotification(INotificationTemplate template)
        {
            return false;
        }
    }
}
