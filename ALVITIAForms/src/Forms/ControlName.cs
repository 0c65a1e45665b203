using System;

namespace ALVITIA.Forms
{
	/// <summary>
	/// The name of a control in permission rules and help (its StyleId).
	/// </summary>
	public readonly struct ControlName : IEquatable<ControlName>
	{
		public string Value { get; }

		public ControlName(string value)
		{
			Value = value;
		}

		public bool IsDefault => Value is null;

		public static explicit operator ControlName(string value) => new ControlName(value);

		public bool Equals(ControlName other) => Value == other.Value;
		public override bool Equals(object obj) => obj is ControlName other && Equals(other);
		public override int GetHashCode() => Value?.GetHashCode() ?? 0;
		public override string ToString() => Value ?? string.Empty;
		public static bool operator ==(ControlName a, ControlName b) => a.Equals(b);
		public static bool operator !=(ControlName a, ControlName b) => !a.Equals(b);
	}
}
