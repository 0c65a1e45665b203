using System.Text.RegularExpressions;

namespace ALVITIA.Framework
{
    public static class UserNameExtensions
    {
        private static readonly Regex _whitespace = new Regex(@"\s+", RegexOptions.Compiled);

        /// <summary>
        /// A name as a person typed it, made comparable: trimmed, runs of blanks (tabs, line
        /// breaks, no-break spaces) made one space. Null when nothing but blanks is left.
        /// </summary>
        public static string GetCleanUserName(this string name)
        {
            if (string.IsNullOrWhiteSpace(name))
            {
                return null;
            }
            return _whitespace.Replace(name.Trim(), " ");
        }
    }
}
