/*
 * Wraps a long from XAML and converts it to text, narrower integers, or a uniform GridLength or
 * Thickness.
 */
using Xamarin.Forms;

namespace ALVITIA.Xaml.Extensions
{
	public class XamlLongValue
	{
		private readonly long _value;

		public long Value => _value;

		public XamlLongValue(long value)
		{
			_value = value;
		}

		public override string ToString()
		{
			return _value.ToString();
		}

		public static implicit operator string(XamlLongValue a)
		{
			return a._value.ToString();
		}
		
		public static implicit operator long(XamlLongValue a)
		{
			return a._value;
		}
		
		/// <summary>
		/// In an unchecked context only the low 32 bits survive, so 4294967297 becomes 1.
		/// </summary>
		public static implicit operator int(XamlLongValue a)
		{
			return (int)a._value;
		}
		
		public static implicit operator short(XamlLongValue a)
		{
			return (short)a._value;
		}
		
		/// <summary>
		/// The single-argument GridLength constructor gives an absolute length.
		/// </summary>
		public static implicit operator GridLength(XamlLongValue a)
		{
			return new GridLength(a._value);
		}
		
		public static implicit operator Thickness(XamlLongValue a)
		{
			return new Thickness(a._value);
		}
	}
}
