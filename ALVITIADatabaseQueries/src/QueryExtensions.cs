using System;

namespace ALVITIA.DatabaseQueries
{
    public static class QueryExtensions
    {
        /// <summary>
        /// Equality of two row ids; in a query the compiler turns it into <c>a = b</c>.
        /// </summary>
        public static bool IsEqualTo(this ALVITIA.Standard.RowIdentifier value, ALVITIA.Standard.RowIdentifier other) => value == other;

        /// <summary>
        /// Equality ignoring case. In a query the compiler turns it into <c>a = b COLLATE NOCASE</c>;
        /// SQLite's NOCASE folds only ASCII letters, and so does this.
        /// </summary>
        public static bool EqualsCollateNocase(this string value, string other)
        {
            if (value == null || other == null)
            {
                return false;
            }
            if (value.Length != other.Length)
            {
                return false;
            }
            for (int i = 0; i < value.Length; i++)
            {
                char a = value[i], b = other[i];
                if (a >= 'a' && a <= 'z') a = (char)(a - 32);
                if (b >= 'a' && b <= 'z') b = (char)(b - 32);
                if (a != b)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
