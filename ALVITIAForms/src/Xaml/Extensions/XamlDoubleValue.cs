/*
 * Wraps a double from XAML with implicit conversions to double, float and decimal.
 */
namespace ALVITIA.Xaml.Extensions
{
	public class XamlDoubleValue
	{
		private readonly double _value;

		public double Value => _value;

		public XamlDoubleValue(double value)
		{
			_value = value;
		}

		public override string ToString()
		{
			return _value.ToString();
		}

		public static implicit operator double(XamlDoubleValue a)
		{
			return a._value;
		}
		
		public static implicit operator float(XamlDoubleValue a)
		{
			return (float)a._value;
		}
		
		/// <summary>
		/// The decimal cast throws OverflowException for NaN, infinity or magnitudes beyond
		/// decimal's range.
		/// </summary>
		public static implicit operator decimal(XamlDoubleValue a)
		{
			return (decimal)a._value;
		}
	}
}
