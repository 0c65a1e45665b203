using System.Collections.Immutable;
using Android.Content;

namespace ALVITIA.PlatformAndroid
{
    /// <summary>
    /// Shows a count on the app's launcher icon, the way one family of launchers takes it.
    /// </summary>
    public interface IBadger
    {
        void ExecuteBadge(Context context, ComponentName component_name, int badge_count);

        /// <summary>
        /// The package names of the launchers this badger serves.
        /// </summary>
        ImmutableArray<string> GetSupportLaunchers();
    }
}
