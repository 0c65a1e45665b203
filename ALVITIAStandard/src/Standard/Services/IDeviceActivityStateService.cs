using System.Runtime.CompilerServices;

namespace ALVITIA.Standard.Services
{
    /// <summary>
    /// Keeps the list of running device activities (network, disk, computing) for the activity
    /// icons.
    /// </summary>
    public interface IDeviceActivityStateService : IService
    {
        DeviceActivityStateToken AddActivityState(DeviceActivityState value, [CallerMemberName] string member_name = null, [CallerFilePath] string file_path = null);

        DeviceActivityStateToken AddActivityState(DeviceActivityState value, string message, long timeout_ms, [CallerMemberName] string member_name = null, [CallerFilePath] string file_path = null);

        void RemoveActivityState(DeviceActivityStateToken token, [CallerMemberName] string member_name = null, [CallerFilePath] string file_path = null);
    }
}
