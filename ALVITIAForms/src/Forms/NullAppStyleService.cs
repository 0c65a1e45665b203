/*
 * Supplies neutral display metrics: an API level, status bar height and padding of zero, and a
 * display scale of 1.0.
 */
namespace ALVITIA.Forms
{
    public sealed class NullAppStyleService : BaseService, IAppStyleService
    {
        public int GetApiLevel()
        {
            return 0;
        }

        public int GetStatusBarHeight()
        {
            return 0;
        }

        public int GetStatusBarLayoutPadding()
        {
            return 0;
        }

        public double GetDisplayScale()
        {
            return 1.0;
        }
    }
}
