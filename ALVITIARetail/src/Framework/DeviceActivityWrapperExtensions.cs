using ALVITIA.Standard.Services;

namespace ALVITIA.Framework
{
    public static class DeviceActivityWrapperExtensions
    {
        /// <summary>
        /// The service that records what the device is busy with.
        /// </summary>
        public static IDeviceActivityStateService HandleDeviceActivities(this Wrapper wrapper)
        {
            return wrapper.Get<IDeviceActivityStateService>();
        }
    }
}
