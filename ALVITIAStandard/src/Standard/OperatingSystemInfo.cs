namespace ALVITIA.Standard
{
    public sealed class OperatingSystemInfo
    {
        public OperatingSystemInfo(global::OperatingSystem type, string name, string version, bool is_subsystem)
        {
            Type = type;
            Name = name ?? string.Empty;
            Version = version ?? string.Empty;
            IsSubsystem = is_subsystem;
        }

        public global::OperatingSystem Type { get; }
        public string Name { get; }
        public string Version { get; }

        /// <summary>
        /// True when the OS runs inside another one (e.g. Linux under Windows).
        /// </summary>
        public bool IsSubsystem { get; }
    }
}
