using Xamarin.Forms;

namespace ALVITIA.Forms
{
    public static class OptionColorExtensions
    {
        /// <summary>
        /// The colour of an option (Option.Color); none gives the default colour.
        /// </summary>
        public static Color ToXamarinColor(this Color? color) => color ?? Color.Default;
    }
}
