/*
 * Packs and unpacks Android measure specs, where the top two bits hold the mode and the low 30
 * bits the size. For example, size 100 with mode Exactly gives 0x40000064, and GetSize of that
 * returns 100.
 */
using Android.Views;

namespace ALVITIA.PlatformAndroid
{
    internal static class MeasureSpecFactory
    {
        public static int GetSize (int measureSpec)
        {
            int MeasureSpecSizeMask = 0x3fffffff;
            return (measureSpec & MeasureSpecSizeMask);
        }

        public static int MakeMeasureSpec (int size, MeasureSpecMode mode)
        {
            return size + (int)mode;
        }
    }
}
