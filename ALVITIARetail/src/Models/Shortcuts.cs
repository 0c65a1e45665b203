/*
 * Two small value types wrap a string as a team name and a tour title, and each is serialized
 * through the Newtonsoft.Json converter named in its attribute. Constructors pass input through
 * NullIfEmpty, and the public text accessors turn a null field into an empty string. Equality
 * compares the stored strings, while ordering compares the empty-substituted text. TeamName can be
 * changed through Name, whereas TourTitle is readonly and trims its input first.
 */
using ALVITIA;
using ALVITIA.Tours;
using System;
namespace ALVITIA.Models
{
    [Newtonsoft.Json.JsonConverterAttribute(typeof(Converters.TeamNameConverter))]
    public struct TeamName : IComparable, IComparable<TeamName>, IEquatable<TeamName>
    {
        private string _name;

        public static readonly TeamName Default = default;

        /// <summary>
        /// The setter stores the value as given, without the NullIfEmpty step the constructor
        /// applies.
        /// </summary>
        public string Name { get => _name ?? string.Empty; set => _name = value; }
        public bool IsDefault => string.IsNullOrEmpty(_name);

        public TeamName(string name)
        {
            _name = name?.NullIfEmpty();
        }

        public static bool operator ==(TeamName t1, TeamName t2) => t1._name == t2._name;
        public static bool operator !=(TeamName t1, TeamName t2) => !(t1 == t2);

        public override bool Equals(object obj) => obj is TeamName t && _name == t._name;
        public bool Equals(TeamName other) => _name == other._name;
        public static bool Equals(TeamName t1, TeamName t2) => t1._name == t2._name;
        /// <summary>
        /// Hashing goes through ToString, which maps null to empty, so two values with the same
        /// stored string always hash alike.
        /// </summary>
        public override int GetHashCode() => ToString().GetHashCode();

        public int CompareTo(object value)
        {
            // Null sorts before any TeamName, and an object of another type compares as equal (0)
            // instead of throwing.
            if (value is null)
                return 1;
            else if (!(value is TeamName))
                return 0;

            var s = ((TeamName)value).Name;

            return Name.CompareTo(s);
        }

        public int CompareTo(TeamName value)
        {
            var s = value.Name;

            return Name.CompareTo(s);
        }

        /// <summary>
        /// Gives the name prefixed with "Team", or a fixed all-teams label when no name is set.
        /// </summary>
        public string Format()
        {
            if (!string.IsNullOrEmpty(_name))
                return $@"Team {_name}";

            return "Alle Teams";
        }

        public override string ToString() => _name ?? string.Empty;
    }

    [Newtonsoft.Json.JsonConverterAttribute(typeof(Converters.TourTitleConverter))]
    public readonly struct TourTitle : IComparable, IComparable<TourTitle>, IEquatable<TourTitle>
    {
        private readonly string _name;

        public static readonly TourTitle Default = default;

        public string Text => _name ?? string.Empty;
        public bool IsDefault => string.IsNullOrEmpty(_name);
        public int Length => string.IsNullOrEmpty(_name) ? 0 : _name.Length;

        public TourTitle(string name)
        {
            // Trimming runs before NullIfEmpty, so " A " is stored as "A".
            _name = name?.Trim()?.NullIfEmpty();
        }

        public static bool operator ==(TourTitle t1, TourTitle t2) => t1._name == t2._name;
        public static bool operator !=(TourTitle t1, TourTitle t2) => !(t1 == t2);

        public override bool Equals(object obj) => obj is TourTitle t && _name == t._name;
        public bool Equals(TourTitle other) => _name == other._name;
        public static bool Equals(TourTitle t1, TourTitle t2) => t1._name == t2._name;
        public override int GetHashCode() => ToString().GetHashCode();

        public int CompareTo(object value)
        {
            if (value is null)
                return 1;
            else if (!(value is TourTitle))
                return 0;

            var s = ((TourTitle)value).Text;

            return Text.CompareTo(s);
        }

        public int CompareTo(TourTitle value)
        {
            var s = value.Text;

            return Text.CompareTo(s);
        }

        public string Format() => _name ?? string.Empty;

        public override string ToString() => _name ?? string.Empty;

        /// <summary>
        /// The single-argument string.StartsWith compares using the current culture, while IndexOf
        /// takes its comparison from the caller.
        /// </summary>
        internal bool StartsWith(string word) => Text.StartsWith(word);

        public int IndexOf(string value, StringComparison comparison) => Text.IndexOf(value, comparison);
    }
}
