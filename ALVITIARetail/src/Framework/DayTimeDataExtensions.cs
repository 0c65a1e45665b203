namespace ALVITIA.Framework
{
	using System.Collections.Immutable;
	using System.Linq;

	/// <summary>
	/// The daytime data extensions class.
	/// </summary>
	public static class DayTimeDataExtensions
	{
		/// <summary>
		/// Gets the daytime overview as a hash.
		/// </summary>
        /// <param name="list">The list of time ranges.</param>
		/// <returns>Returns the daytime overview as a hash.</returns>
		public static string Hash(this ImmutableArray<(Halfhour Start, Halfhour Stop)> list) => list.Select(r => r.Start.ToString() + r.Stop.ToString()).Join(",");
        /// <summary>
        /// Renders the range as start up to the end of its last half hour, which is why the stop is
        /// advanced with Next before formatting. German uses " bis " as the separator, and every
        /// other language uses " - ".
        /// </summary>
        public static string FormatLocal(this (Halfhour Start, Halfhour Stop) range, string language) => range.Start.FormatLocal(language, false) + (language == "DE" ? " bis " : " - ") + range.Stop.Next.FormatLocal(language, true);
    }
}
