using System;

namespace ALVITIA.Forms
{
	/// <summary>
	/// The kind of a control in permission rules (its class name).
	/// </summary>
	public readonly struct ControlType : IEquatable<ControlType>
	{
		public string Value { get; }

		public ControlType(string value)
		{
			Value = value;
		}

		public bool IsDefault => Value is null;

		public static explicit operator ControlType(string value) => new ControlType(value);

		public bool Equals(ControlType other) => Value == other.Value;
		public override bool Equals(object obj) => obj is ControlType other && Equals(other);
		public override int GetHashCode() => Value?.GetHashCode() ?? 0;
		public override string ToString() => Value ?? string.Empty;
		public static bool operator ==(ControlType a, ControlType b) => a.Equals(b);
		public static bool operator !=(ControlType a, ControlType b) => !a.Equals(b);
	}
}
