/*
 * Turns a PostoolGuidelineStatus flags value into a comma-separated list of the names of its set
 * flags, in the order Enum.GetValues returns them.
 */
using System;
using System.Linq;
using System.Text;

namespace ALVITIA.Retail
{
    public static class PostoolGuidelineStatusExtensions
    {
        public static string ToDebugString(this PostoolGuidelineStatus value)
        {
            var sb = new StringBuilder();
            foreach (PostoolGuidelineStatus flag in Enum.GetValues(typeof(PostoolGuidelineStatus)))
            {
                // The zero member is skipped because HasFlag with zero is true for every value. So
                // flags A|B give "A,B", and a value of 0 gives an empty string.
                if (flag != 0)
                {
                    if (value.HasFlag(flag))
                    {
                        if (sb.Length != 0)
                        {
                            sb.Append(',');
                        }
                        sb.Append(flag.ToString());
                    }
                }
            }
            return sb.ToString();
        }
    }
}
