/*
 * Extension helpers that turn colors and numbers into CSS value strings.
 */
using System;
using System.Globalization;
using Xamarin.Forms;


namespace ALVITIA.Web.Html {

    public static class CssHelper {

        /// <summary>
        /// Produces #RRGGBBAA, with each 0..1 channel scaled by 255 and truncated (R 0.5 gives 127,
        /// hex 7F). A default or fully transparent color gives null.
        /// </summary>
        public static string ToHexCss(this Color value) {
            if (value.IsDefault) { return null; }
            if (value.A == 0) { return null; }
            var r = (uint)(value.R * 255);
            var g = (uint)(value.G * 255);
            var b = (uint)(value.B * 255);
            var a = (uint)(value.A * 255);
            return $"#{r:X2}{g:X2}{b:X2}{a:X2}";
        }

        /// <summary>
        /// Rounds to two decimals in invariant culture, so 33.333 with "%" gives "33.33%".
        /// </summary>
        public static string ToCss(this double value, string unit) {
            return Math.Round((decimal)value, 2).ToString(CultureInfo.InvariantCulture) + unit;
        }

    }

}
