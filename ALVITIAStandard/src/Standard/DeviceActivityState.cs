using System;

namespace ALVITIA.Standard
{
    /// <summary>
    /// What the device is busy with. The detailed states carry the bit of the icon group they
    /// belong to (network up/down, disk, computing), so a check for the group finds them.
    /// </summary>
    [Flags]
    public enum DeviceActivityState : long
    {
        None = 0,
        NetworkUp = 1 << 0,
        NetworkDown = 1 << 1,
        NetworkError = 1 << 2,
        DiskWaiting = 1 << 3,
        DiskWaitingAsync = 1 << 4,
        Computing = 1 << 5,

        RequestingResponse = (1 << 10) | NetworkUp,
        ReceivingResponse = (1 << 11) | NetworkDown,
        DatabaseOperation = (1 << 12) | DiskWaiting,
        DatabaseWriteMaybe = (1 << 13) | DiskWaitingAsync,
        FileWrite = (1 << 14) | DiskWaiting,
        DecodingBitmap = (1 << 15) | Computing,
        REPLACING_DATABASE = (1 << 16) | DiskWaiting,
        LOCKED = 1 << 17,
        LOCKED_READ_WRITE = (1 << 18) | DiskWaiting,
    }
}
