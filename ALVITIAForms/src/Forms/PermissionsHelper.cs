/*
 * Converts type and member names into lowercase, dash-separated control identifiers.
 * ToControlTypeName maps a few known types directly and strips prefixes and suffixes. Both public
 * methods then pass through ToLowerCaseNaming, which stores each converted string in a static
 * dictionary.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace ALVITIA.Forms
{
    public static class PermissionsHelper
    {
        private static readonly Dictionary<string, string> _cacheLowercaseNaming = new Dictionary<string, string>();

        public static string ToControlTypeName(string typeName)
        {
            if (typeName == null)
                return string.Empty;

            // Exact names are matched first, then substrings, so any name containing Button
            // returns button at this point.
            if (typeName == "TextEditControl")
                return "text-edit";
            if (typeName == "TextEditMultilineControl")
                return "text-edit";
            if (typeName == "LabeledCheckBoxControl")
                return "check-box";
            if (typeName.Contains("ListView"))
                return "list-view";
            if (typeName.Contains("Button"))
                return "button";

            // For example, DK_DateControl loses DK_ and Control to become Date, and then date.
            return typeName
                .Replace("DK_", "")
                .Replace("Control", "")
                .Replace("TextButton", "Button")
                .Replace("IconTextButton", "Button")
                .Replace("ImageTextButton", "Button")
                .Replace("_CE", "Ce")
                .Replace("_IM", "Im")
                .ToLowerCaseNaming();
        }

        public static string ToControlMemberName(string typeName)
        {
            if (typeName == null)
                return string.Empty;

            // Leading and trailing underscores and dashes are removed first, so _MyField becomes
            // MyField and then my-field.
            return typeName.Trim('_', '-').ToLowerCaseNaming();
        }

        private static string ToLowerCaseNaming(this string str)
        {
            // Empty or whitespace-only input returns before the cache is checked, so it is never
            // stored.
            if (string.IsNullOrWhiteSpace(str))
                return string.Empty;

            if (_cacheLowercaseNaming.TryGetValue(str, out string result))
            {
                return result;
            }

            var sb = new StringBuilder();
            char[] arr = str.ToCharArray();
            bool previousCharacterWasDelimiter = false;
            for (int i = 0; i < str.Length; ++i)
            {
                char c = arr[i];

                // Every delimiter becomes a dash; characters that are neither delimiters nor
                // letters or digits, such as spaces, are dropped.
                if (c.IsAny('-', '_', '.', ':'))
                {
                    sb.Append('-');
                    previousCharacterWasDelimiter = true;
                }
                else if (char.IsLetterOrDigit(c))
                {
                    // An ASCII capital after the first character starts a new segment: TextEdit
                    // becomes text-edit, while My_Field gives my-field with no doubled dash
                    // because the underscore already set the flag.
                    if (c >= 'A' && c <= 'Z' && i > 0)
                    {
                        if (!previousCharacterWasDelimiter)
                            sb.Append('-');
                        sb.Append(char.ToLower(c));
                        previousCharacterWasDelimiter = false;
                    }
                    else
                    {
                        sb.Append(char.ToLower(c));
                        previousCharacterWasDelimiter = false;
                    }
                }
            }

            return _cacheLowercaseNaming[str] = sb.ToString();
        }
    }
}
