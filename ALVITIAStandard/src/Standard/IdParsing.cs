using System.Globalization;

namespace ALVITIA.Standard
{
    public static class IdParsing
    {
        /// <summary>
        /// The row ids of a comma-separated text ("3,5, 8"); blanks and non-numbers are left out, a
        /// null text gives none.
        /// </summary>
        public static EquatableList<RowIdentifier> ParseIds(this string text)
        {
            return (text ?? string.Empty)
                .Split(',')
                .Select(part => long.TryParse(part.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out var id) ? (RowIdentifier?)id : null)
                .Where(id => id.HasValue)
                .Select(id => id.Value)
                .ToEquatableList();
        }
    }
}
