using Xamarin.Essentials;

namespace ALVITIA.Forms
{
    /// <summary>
    /// The app's runtime permissions, asked for through Xamarin.Essentials. A platform without
    /// runtime permissions (Essentials does not implement them there) grants every permission.
    /// </summary>
    public static class Permissions
    {
        public sealed class StorageWrite : Xamarin.Essentials.Permissions.StorageWrite { }
        public sealed class Camera : Xamarin.Essentials.Permissions.Camera { }
        public sealed class Phone : Xamarin.Essentials.Permissions.Phone { }
        public sealed class Bluetooth : Xamarin.Essentials.Permissions.BasePlatformPermission { }
        public sealed class LocationAlways : Xamarin.Essentials.Permissions.LocationAlways { }

        /// <summary>
        /// Asks for the permission on the main thread and hands the result to handle_status there;
        /// returns at once.
        /// </summary>
        public static void RequestThreaded<T>(Wrapper wrapper, Action<PermissionStatus> handle_status)
            where T : Xamarin.Essentials.Permissions.BasePermission, new()
        {
            ALVITIA.Standard.MainThread.Of(wrapper).BeginInvokeOnMainThread(async () =>
            {
                PermissionStatus status;
                try
                {
                    status = (PermissionStatus)await Xamarin.Essentials.Permissions.RequestAsync<T>();
                }
                catch (Exception ex) when (ex is NotImplementedInReferenceAssemblyException || ex is FeatureNotSupportedException)
                {
                    status = PermissionStatus.Granted;
                }
                catch (Exception ex)
                {
                    Log.Error($"Permission {typeof(T).Name}: {ex}");
                    status = PermissionStatus.Unknown;
                }
                handle_status?.Invoke(status);
            });
        }

        /// <summary>
        /// The permission's current status, without asking the user.
        /// </summary>
        public static PermissionStatus CheckStatus<T>(Wrapper wrapper)
            where T : Xamarin.Essentials.Permissions.BasePermission, new()
        {
            try
            {
                return (PermissionStatus)new T().CheckStatusAsync().GetAwaiter().GetResult();
            }
            catch (Exception ex) when (ex is NotImplementedInReferenceAssemblyException || ex is FeatureNotSupportedException)
            {
                return PermissionStatus.Granted;
            }
            catch (Exception ex)
            {
                Log.Error($"Permission {typeof(T).Name}: {ex}");
                return PermissionStatus.Unknown;
            }
        }
    }
}
