using System;

namespace ALVITIA.Standard
{
    /// <summary>
    /// Handle of one added device activity, used to remove it again; default means none.
    /// </summary>
    public readonly struct DeviceActivityStateToken : IEquatable<DeviceActivityStateToken>
    {
        private readonly long _value;

        private DeviceActivityStateToken(long value)
        {
            _value = value;
        }

        public static explicit operator DeviceActivityStateToken(long value) => new DeviceActivityStateToken(value);

        public static explicit operator long(DeviceActivityStateToken token) => token._value;

        public bool Equals(DeviceActivityStateToken other) => _value == other._value;

        public override bool Equals(object obj) => obj is DeviceActivityStateToken other && Equals(other);

        public override int GetHashCode() => _value.GetHashCode();

        public static bool operator ==(DeviceActivityStateToken a, DeviceActivityStateToken b) => a._value == b._value;

        public static bool operator !=(DeviceActivityStateToken a, DeviceActivityStateToken b) => a._value != b._value;

        public override string ToString() => _value.ToString();
    }
}
