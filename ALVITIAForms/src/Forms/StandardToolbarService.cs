/*
 * Chooses toolbar classes by operating system: iOS gets the iOS detail and master toolbars, and
 * every other platform gets the standard ones.
 */
namespace ALVITIA.Forms
{
    using Xamarin.Forms;

    public sealed class StandardToolbarService : BaseService, IToolbarService
    {
        #region IToolbarService Members

        public BaseDetailToolbar CreateDetailToolbar(IWindowContext window_context)
        {
            return Platform.OperatingSystem == global::OperatingSystem.iOS
                ? (BaseDetailToolbar)new DetailToolbar_iOS(window_context)
                : new DetailToolbar_Standard(window_context);
        }

        public BaseDetailToolbar CreateDetail2Toolbar(IWindowContext window_context)
        {
            // The switch has only a default branch, so every platform, iOS or not, gets the iOS
            // variant of this toolbar.
            switch (Platform.OperatingSystem)
            {
                default:
                    return new Detail2Toolbar_iOS(window_context);
            }
        }

        public BaseMasterToolbar CreateMasterToolbar(IWindowContext window_context)
        {
            return Platform.OperatingSystem == global::OperatingSystem.iOS
                ? (BaseMasterToolbar)new MasterToolbar_iOS(window_context)
                : new MasterToolbar_Standard(window_context);
        }

        #endregion
    }
}
