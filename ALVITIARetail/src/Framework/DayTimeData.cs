using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Text;

namespace ALVITIA.Framework
{
    /// <summary>
    /// A weekly schedule of half hours (opening hours, staff presence), stored in rows as a hex
    /// bitmask: bit (weekday * 48 + halfhour), least significant bit of each byte first. Shorter or
    /// invalid text reads as unset half hours.
    /// </summary>
    public sealed class DayTimeData
    {
        private const int _halfhours_per_day = 48;
        private const int _bit_count = 7 * _halfhours_per_day;

        private static readonly string[] _weekdays_de = { "Montag", "Dienstag", "Mittwoch", "Donnerstag", "Freitag", "Samstag", "Sonntag" };
        private static readonly string[] _weekdays_en = { "Monday", "Tuesday", "Wednesday", "Thursday", "Friday", "Saturday", "Sunday" };

        private readonly bool[] _bits = new bool[_bit_count];

        public DayTimeData(string hex)
        {
            var bytes = _parseHex(hex ?? string.Empty);
            for (int i = 0; i < _bit_count && i / 8 < bytes.Length; i++)
            {
                _bits[i] = (bytes[i / 8] & (1 << (i % 8))) != 0;
            }
        }

        private static byte[] _parseHex(string hex)
        {
            var result = new List<byte>();
            for (int i = 0; i + 1 < hex.Length; i += 2)
            {
                if (!byte.TryParse(hex.Substring(i, 2), System.Globalization.NumberStyles.HexNumber, null, out var b))
                {
                    break;
                }
                result.Add(b);
            }
            return result.ToArray();
        }

        public bool this[Weekday weekday, Halfhour halfhour]
        {
            get => _bits[weekday.Value * _halfhours_per_day + halfhour.Value];
            set => _bits[weekday.Value * _halfhours_per_day + halfhour.Value] = value;
        }

        public string ToHexString()
        {
            var sb = new StringBuilder();
            for (int b = 0; b < _bit_count / 8; b++)
            {
                int value = 0;
                for (int bit = 0; bit < 8; bit++)
                {
                    if (_bits[b * 8 + bit])
                    {
                        value |= 1 << bit;
                    }
                }
                sb.Append(value.ToString("x2"));
            }
            return sb.ToString();
        }

        public static bool IsAnythingSet(string hex)
        {
            return new DayTimeData(hex)._bits.Any(b => b);
        }

        /// <summary>
        /// For each weekday its name and its runs of set half hours, e.g. ("Monday",
        /// ["08:00 - 12:00", "13:00 - 17:00"]).
        /// </summary>
        public ImmutableArray<(string Day, string[] Times)> FormatByWeekday(string language)
        {
            var names = language == "DE" ? _weekdays_de : _weekdays_en;
            var result = new List<(string, string[])>();
            foreach (var weekday in Weekday.All)
            {
                var ranges = new List<(Halfhour Start, Halfhour Stop)>();
                var open = false;
                Halfhour start = default, last = default;
                foreach (var halfhour in Halfhour.All)
                {
                    if (this[weekday, halfhour])
                    {
                        if (!open)
                        {
                            start = halfhour;
                            open = true;
                        }
                        last = halfhour;
                    }
                    else if (open)
                    {
                        ranges.Add((start, last));
                        open = false;
                    }
                }
                if (open)
                {
                    ranges.Add((start, last));
                }
                result.Add((names[weekday.Value % 7], ranges.Select(r => r.FormatLocal(language)).ToArray()));
            }
            return result.ToImmutableArray();
        }

        /// <summary>
        /// One line per weekday that has any half hour set, e.g. "Monday: 08:00 - 12:00".
        /// </summary>
        public string FormatLocal(string language)
        {
            return FormatByWeekday(language)
                .Where(d => d.Times.Length != 0)
                .Select(d => d.Day + ": " + string.Join(", ", d.Times))
                .Join("\n");
        }
    }
}
