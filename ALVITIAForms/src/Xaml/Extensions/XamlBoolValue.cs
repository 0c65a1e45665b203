/*
 * Wraps a nullable bool from XAML and converts it implicitly to text, bool, bool? or the tri-state
 * NullableBool, with null becoming "null", false, null and Unknown respectively.
 */
using ALVITIA.Forms.Properties;

namespace ALVITIA.Xaml.Extensions
{
	public class XamlBoolValue
	{
		private readonly bool? _value;

		public bool? Value => _value;

		public XamlBoolValue(bool? value)
		{
			_value = value;
		}

		public override string ToString()
		{
			if (_value == null)
				return "null";

			return _value.Value ? "true" : "false";
		}

		/// <summary>
		/// Same text as ToString; a null XamlBoolValue reference throws NullReferenceException in
		/// every operator here.
		/// </summary>
		public static implicit operator string(XamlBoolValue a)
		{
			if (a._value == null)
				return "null";

			return a._value.Value ? "true" : "false";
		}

		public static implicit operator bool(XamlBoolValue a)
		{
			if (a._value == null)
				return false;

			return a._value.Value ? true : false;
		}

		public static implicit operator bool?(XamlBoolValue a)
		{
			if (a._value == null)
				return null;

			return a._value.Value ? true : (bool?)false;
		}

		public static implicit operator NullableBool(XamlBoolValue a)
		{
			if (a._value == null)
				return NullableBool.Unknown;

			return a._value.Value ? NullableBool.True : NullableBool.False;
		}
	}
}
