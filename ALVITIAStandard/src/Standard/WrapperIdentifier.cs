using System;

namespace ALVITIA.Standard
{
    /// <summary>
    /// The number of a Wrapper (Wrapper.Id), as a key of per-wrapper tables.
    /// </summary>
    public readonly struct WrapperIdentifier : IEquatable<WrapperIdentifier>
    {
        public int Value { get; }

        public WrapperIdentifier(int value)
        {
            Value = value;
        }

        public static implicit operator WrapperIdentifier(int value) => new WrapperIdentifier(value);

        public bool Equals(WrapperIdentifier other) => Value == other.Value;
        public override bool Equals(object obj) => obj is WrapperIdentifier other && Equals(other);
        public override int GetHashCode() => Value;
        public override string ToString() => Value.ToString();
    }
}
