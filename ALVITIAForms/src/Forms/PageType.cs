using System;

namespace ALVITIA.Forms
{
	/// <summary>
	/// The name a page is known by in permissions, help and translation logs (by default the page
	/// class's name). default(PageType) stands for "no page".
	/// </summary>
	public readonly struct PageType : IEquatable<PageType>
	{
		public string Value { get; }

		public PageType(string value)
		{
			Value = value;
		}

		/// <summary>
		/// The type's name; a null type gives the default.
		/// </summary>
		public PageType(Type type)
		{
			Value = type?.Name;
		}

		public bool IsDefault => Value is null;

		public static explicit operator PageType(string value) => new PageType(value);

		public bool Equals(PageType other) => Value == other.Value;
		public override bool Equals(object obj) => obj is PageType other && Equals(other);
		public override int GetHashCode() => Value?.GetHashCode() ?? 0;
		public override string ToString() => Value ?? string.Empty;
		public static bool operator ==(PageType a, PageType b) => a.Equals(b);
		public static bool operator !=(PageType a, PageType b) => !a.Equals(b);
	}
}
