namespace ALVITIA.Standard
{
    /// <summary>
    /// The name of a setting, e.g. "https.disable".
    /// </summary>
    public readonly struct SettingsKey : IEquatable<SettingsKey>
    {
        public SettingsKey(string name)
        {
            Name = name ?? string.Empty;
        }

        public string Name { get; }

        public static implicit operator SettingsKey(string name) => new SettingsKey(name);
        public static implicit operator string(SettingsKey key) => key.Name;

        public bool Equals(SettingsKey other) => string.Equals(Name ?? string.Empty, other.Name ?? string.Empty, StringComparison.Ordinal);
        public override bool Equals(object obj) => obj is SettingsKey other && Equals(other);
        public override int GetHashCode() => (Name ?? string.Empty).GetHashCode();
        public static bool operator ==(SettingsKey a, SettingsKey b) => a.Equals(b);
        public static bool operator !=(SettingsKey a, SettingsKey b) => !a.Equals(b);

        public override string ToString() => Name ?? string.Empty;
    }
}
