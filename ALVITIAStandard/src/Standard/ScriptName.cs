namespace ALVITIA.Standard
{
    /// <summary>
    /// The name of an expression script ("PRELOAD", "tests", a function's name).
    /// </summary>
    public readonly struct ScriptName : IEquatable<ScriptName>
    {
        private readonly string _name;

        public ScriptName(string name)
        {
            _name = name;
        }

        public string Name => _name ?? string.Empty;

        public bool StartsWith(string prefix) => Name.StartsWith(prefix, StringComparison.Ordinal);

        public static explicit operator ScriptName(string name) => new ScriptName(name);
        public static explicit operator string(ScriptName name) => name.Name;

        public bool Equals(ScriptName other) => string.Equals(Name, other.Name, StringComparison.Ordinal);
        public override bool Equals(object obj) => obj is ScriptName other && Equals(other);
        public override int GetHashCode() => Name.GetHashCode();
        public static bool operator ==(ScriptName a, ScriptName b) => a.Equals(b);
        public static bool operator !=(ScriptName a, ScriptName b) => !a.Equals(b);

        public override string ToString() => Name;
    }
}
