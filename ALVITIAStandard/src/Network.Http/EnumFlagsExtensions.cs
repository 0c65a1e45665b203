namespace ALVITIA.Network.Http
{
    public static class EnumFlagsExtensions
    {
        /// <summary>
        /// The single-bit named values set in a flags value (the value itself when none is).
        /// </summary>
        public static IEnumerable<T> GetAllMatchingFlags<T>(this T value) where T : struct, Enum
        {
            var bits = Convert.ToInt64(value);
            var flags = Enum.GetValues<T>()
                .Where(v => { var b = Convert.ToInt64(v); return b != 0 && (b & (b - 1)) == 0 && (bits & b) == b; })
                .Distinct()
                .ToList();
            return flags.Count > 0 ? flags : new[] { value };
        }
    }
}
