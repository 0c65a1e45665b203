/*
 * Converts uint flags to and from translated yes/no text, and shades or classifies Xamarin.Forms
 * colors.
 */
using Xamarin.Forms;

namespace ALVITIA.Forms
{
	/// <summary>
	/// Extensions for numeric values (like bool).
	/// </summary>
	public static class NumericExtensions
	{
		/// <summary>
		/// Only 1 means yes; 0, 2 and every other value give no.
		/// </summary>
		public static string ToYesNo(this uint value) => value == 1 ? "#yes".Translate() : "#no".Translate();
		public static uint FromYesNo(this string value)
		{
			value = (value ?? "").ToLowerInvariant();
			// Accepts "yes", "ja" or the translated yes, ignoring case; anything else, including
			// null, gives 0.
			return value.IsAny("yes", "ja") || value == "#yes".Translate().ToLowerInvariant() ? (uint) 1 : (uint) 0;
		}

		public static Xamarin.Forms.Color ToDarkerColor(this Xamarin.Forms.Color c, double factor)
		{
			return new Xamarin.Forms.Color(c.R * (1 - factor), c.G * (1 - factor), c.B * (1 - factor), c.A);
		}

		public static Xamarin.Forms.Color ToLighterColor(this Xamarin.Forms.Color c, double factor)
		{
			return new Xamarin.Forms.Color(c.R * (1 + factor), c.G * (1 + factor), c.B * (1 + factor), c.A);
		}

		public static bool IsColorDark(this Xamarin.Forms.Color c)
		{
			// Dark when the channel sum is below half its maximum of 3. For example,
			// 0.4+0.4+0.6=1.4 is dark.
			return (c.R + c.G + c.B) < 1.5;
		}
	}

}
