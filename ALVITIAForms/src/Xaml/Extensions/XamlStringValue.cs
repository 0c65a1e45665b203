/*
 * Holds a XAML attribute as text, with null becoming empty, and parses it on demand into numbers,
 * timestamps, grid lengths or thicknesses through implicit conversions.
 */
using Xamarin.Forms;

namespace ALVITIA.Xaml.Extensions
{
	public class XamlStringValue
	{
		private readonly string _value;

		public string Value => _value;

		public XamlStringValue(string value)
		{
			_value = value ?? string.Empty;
		}

		/// <summary>
		/// Stores the timestamp as its Unix seconds in text, which the UnixTimestamp conversion
		/// reads back.
		/// </summary>
		public XamlStringValue(UnixTimestamp value)
		{
			_value = value.UnixTimeSeconds.ToString();
		}

		public override string ToString()
		{
			return _value;
		}

		public static implicit operator string(XamlStringValue a)
		{
			return a._value;
		}
		
		public static implicit operator long(XamlStringValue a)
		{
			return a._value.ToLong();
		}

		public static implicit operator UnixTimestamp(XamlStringValue a)
		{
			return UnixTimestamp.FromUnixTimeSeconds(a._value.ToLong());
		}

		public static implicit operator int(XamlStringValue a)
		{
			return a._value.ToInteger();
		}
		
		public static implicit operator short(XamlStringValue a)
		{
			return (short)a._value.ToInteger();
		}
		
		public static implicit operator double(XamlStringValue a)
		{
			return a._value.ToDouble();
		}
		
		public static implicit operator float(XamlStringValue a)
		{
			return a._value.ToFloat();
		}
		
		/// <summary>
		/// "auto" anywhere gives Auto and a bare "*" one star; "2*" strips the star to give 2 star
		/// units, and "120" gives 120 absolute.
		/// </summary>
		public static implicit operator GridLength(XamlStringValue a)
		{
			var value = a._value;

			if (value.Contains("auto"))
				return GridLength.Auto;
			
			if (value == "*")
				return GridLength.Star;
			
			var gut = GridUnitType.Absolute;
			if (value.Contains("*"))
			{
				gut = GridUnitType.Star;
				value = value.Replace("*", "");
			}

			return new GridLength(value.ToDouble(), gut);
		}
		
		/// <summary>
		/// One part gives a uniform thickness, two give horizontal then vertical, four give left,
		/// top, right, bottom; "4,8" gives left and right 4, top and bottom 8. Any other count logs
		/// a warning and returns a zero Thickness.
		/// </summary>
		public static implicit operator Thickness(XamlStringValue a)
		{
			var value = a._value;
			
			var sp = value.Split(',');
			switch (sp.Length)
			{
			case 1:
				return new Thickness(sp[0].ToInteger());
			case 2:
				return new Thickness(sp[0].ToInteger(), sp[1].ToInteger());
			case 4:
				return new Thickness(sp[0].ToInteger(), sp[1].ToInteger(), sp[2].ToInteger(), sp[3].ToInteger());
			default:
				Log.Warning("invalid thickness: " + value);
				return new Thickness();
			}
		}
	}
}
