/*
 * Holds a color string from XAML, storing null as empty, and converts it to a string or, through
 * Color.FromHex, to a Xamarin.Forms Color.
 */
using Xamarin.Forms;

namespace ALVITIA.Xaml.Extensions
{
	public class XamlColorValue
	{
		private readonly string _value;

		public string Value => _value;

		public XamlColorValue(string value)
		{
			_value = value ?? string.Empty;
		}

		public override string ToString()
		{
			return _value.ToString();
		}

		public static implicit operator string(XamlColorValue a)
		{
			return a._value;
		}
		
		public static implicit operator Color(XamlColorValue a)
		{
			return Color.FromHex(a._value);
		}
	}
}
