using System;

namespace ALVITIA.Framework
{
    /// <summary>
    /// Reading the byte frames of the download stream without copying: splitting at a separator
    /// byte and parsing parameter values.
    /// </summary>
    public static class ByteSpanExtensions
    {
        /// <summary>
        /// The parts between the separators, empty ones included, like string.Split.
        /// </summary>
        public static ByteSpanSplitEnumerator Split(this ReadOnlySpan<byte> span, byte separator)
        {
            return new ByteSpanSplitEnumerator(span, separator);
        }

        /// <summary>
        /// ASCII decimal digits as a number; parsing stops at the first other byte.
        /// </summary>
        public static ulong ToLongUnsigned(this ReadOnlySpan<byte> span)
        {
            ulong value = 0;
            foreach (var b in span)
            {
                if (b < '0' || b > '9')
                {
                    break;
                }
                value = unchecked(value * 10 + (ulong)(b - '0'));
            }
            return value;
        }

        /// <summary>
        /// A "binary2" value: two hex digits per byte, decoded into buffer (at least half as long);
        /// returns the decoded part of buffer.
        /// </summary>
        public static ReadOnlySpan<byte> ToBinaryArray(this ReadOnlySpan<byte> hex, byte[] buffer)
        {
            var length = hex.Length / 2;
            for (int i = 0; i < length; i++)
            {
                buffer[i] = (byte)((_hexValue(hex[2 * i]) << 4) | _hexValue(hex[2 * i + 1]));
            }
            return new ReadOnlySpan<byte>(buffer, 0, length);
        }

        private static int _hexValue(byte c)
        {
            if (c >= '0' && c <= '9') return c - '0';
            if (c >= 'a' && c <= 'f') return c - 'a' + 10;
            if (c >= 'A' && c <= 'F') return c - 'A' + 10;
            throw new FormatException($"Not a hex digit: {(char)c}");
        }
    }

    public ref struct ByteSpanSplitEnumerator
    {
        private ReadOnlySpan<byte> _rest;
        private readonly byte _separator;
        private bool _done;

        public ByteSpanSplitEnumerator(ReadOnlySpan<byte> span, byte separator)
        {
            _rest = span;
            _separator = separator;
            _done = false;
            Current = default;
        }

        public ReadOnlySpan<byte> Current { get; private set; }

        public ByteSpanSplitEnumerator GetEnumerator() => this;

        public bool MoveNext()
        {
            if (_done)
            {
                return false;
            }
            var at = _rest.IndexOf(_separator);
            if (at == -1)
            {
                Current = _rest;
                _done = true;
            }
            else
            {
                Current = _rest.Slice(0, at);
                _rest = _rest.Slice(at + 1);
            }
            return true;
        }
    }
}
