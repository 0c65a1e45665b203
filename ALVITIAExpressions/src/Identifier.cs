/*
 * Identifier is a name that ignores case and separators. The constructor lowercases the text and
 * strips underscores and hyphens. Equality, hashing, ordering, the string operators and the
 * StartsWith, EndsWith and Contains checks all work on that normalized Value. A string converts
 * implicitly, so raw text is normalized before any comparison. IdentifierConverter reads and
 * writes an Identifier as a plain JSON string.
 */
using System;
using System.Linq;
using Newtonsoft.Json;

namespace ALVITIA.Expressions
{
    [JsonConverter(typeof(IdentifierConverter))]
    public readonly struct Identifier : IEquatable<Identifier>, IComparable<Identifier>, IComparable
    {
        public static readonly Identifier Empty = new Identifier(string.Empty);

        /// <summary>
        /// Names the ticket rules bind their rows to.
        /// </summary>
        public static readonly Identifier issue = new Identifier(nameof(issue));
        /// <summary>
        /// Stored normalized, so Value is "issuegroup" and it equals "Issue-Group".
        /// </summary>
        public static readonly Identifier issue_group = new Identifier(nameof(issue_group));
        public static readonly Identifier type_issue = new Identifier(nameof(type_issue));
        /// <summary>
        /// Null only in default(Identifier). Value, IsEmpty and Length treat that like an empty
        /// string, so default equals Empty.
        /// </summary>
        public readonly string _value;

        public string Value => _value ?? string.Empty;

        public Identifier(string value)
        {
            value = value ?? string.Empty;
            value = value.ToLower();
            // Separators are stripped only when some other character exists. "Type_Issue" becomes
            // "typeissue", while "__" stays "__" instead of collapsing to empty.
            if (value.Any(c => c != '_' && c != '-'))
                value = value.Replace("_", "").Replace("-", "");
            _value = value;
        }

        public bool IsEmpty => _value == null || _value.Length == 0;
        public int Length => _value == null ? 0 : _value.Length;

        public override string ToString()
        {
            return Value;
        }

        public static explicit operator string(Identifier a)
        {
            return a.Value;
        }

        public static implicit operator Identifier(string a)
        {
            return new Identifier(a);
        }

        public override int GetHashCode()
        {
            return Value.GetHashCode();
        }

        public bool Equals(Identifier other)
        {
            return Value == other.Value;
        }

        public override bool Equals(object obj)
        {
            if (!(obj is Identifier identifier))
                return false;
            return Value == identifier.Value;
        }

        int IComparable<Identifier>.CompareTo(Identifier other)
        {
            return Value.CompareTo(other.Value);
        }

        int IComparable.CompareTo(object obj)
        {
            if (obj is Identifier other)
                return Value.CompareTo(other.Value);
            // Other objects go to string.CompareTo(object), which throws ArgumentException for
            // non-string values.
            return Value.CompareTo(obj);
        }

        public static bool operator ==(Identifier left, Identifier right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(Identifier left, Identifier right)
        {
            return !left.Equals(right);
        }

        /// <summary>
        /// The string is normalized first, so Identifier.issue_group == "ISSUE_GROUP" is true.
        /// </summary>
        public static bool operator ==(Identifier left, string right)
        {
            return left.Equals((Identifier)right);
        }

        public static bool operator !=(Identifier left, string right)
        {
            return !left.Equals((Identifier)right);
        }

        public static bool operator ==(string right, Identifier left)
        {
            return left.Equals((Identifier)right);
        }

        public static bool operator !=(string right, Identifier left)
        {
            return !left.Equals((Identifier)right);
        }

        /// <summary>
        /// The argument gets the same normalization, e.g. StartsWith("Type_") checks for the prefix
        /// "type".
        /// </summary>
        public bool StartsWith(string v)
        {
            return Value.StartsWith(new Identifier(v).Value);
        }

        public bool EndsWith(string v)
        {
            return Value.EndsWith(new Identifier(v).Value);
        }

        public bool Contains(string v)
        {
            return Value.Contains(new Identifier(v).Value);
        }
    }
}
